
// Canvas page of the sketchbook. The host (ShapeViewerVM) sets these globals through injected
// scripts; the page reports back by calling the view model's public methods by name.
var canvas = null;
var ignoreSelection = false;
var readOnly = false;
var currentLayerId = null;
var currentShapeId = null;
// eShapeType: 0 None (pointer), 1 Rectangle, 2 Circle
var shapeType = 0;
var fillColor = 'rgba(0,255,0,0.4)';
var strokeColor = 'rgba(0,255,0,1)';

// Calls a public method of the host view model; the promise settles with its result.
function callHost(name) {
    if (!window.ScriptObject)
        return Promise.resolve(null);
    return window.ScriptObject.invokeMethodAsync.apply(window.ScriptObject, arguments);
}

function getShapes() {
    return canvas.getObjects().filter(function (o) { return !!o.id; });
}

function findById(id) {
    return getShapes().filter(function (o) { return o.id === id; })[0];
}

// Corners in canvas units, in the order the host reads them: the first and fourth give the
// width, the first and second the height.
function getRectVertices(obj) {
    var c = obj.getCenterPoint();
    var w = obj.width * obj.scaleX / 2;
    var h = obj.height * obj.scaleY / 2;
    var rad = fabric.util.degreesToRadians(obj.angle || 0);
    return [[-w, -h], [-w, h], [w, h], [w, -h]].map(function (p) {
        var r = fabric.util.rotatePoint(new fabric.Point(c.x + p[0], c.y + p[1]), c, rad);
        return [r.x, r.y];
    });
}

// The shape as ShapeModelFabric: canvas units, which the host scales by the image size.
function shapeToModel(obj) {
    var c = obj.getCenterPoint();
    return {
        Id: obj.id,
        LayerId: obj.layerId,
        ShapeTypeName: obj.type,
        CenterCoords: [c.x, c.y],
        VerticesCoords: obj.type === 'rect' ? getRectVertices(obj) : [],
        Radius: obj.type === 'circle' ? obj.radius : 0,
        ScaleX: obj.scaleX,
        ScaleY: obj.scaleY,
        Angle: obj.angle || 0,
        FillColorRgba: obj.fill,
        OutlineColorRgba: obj.stroke
    };
}

function objectSelectedHandler(e) {
    if (ignoreSelection)
        return;
    var obj = canvas.getActiveObject();
    if (obj && obj.id)
        callHost('OnShapeSelected', obj.id);
}

function objectModifiedHandler(e) {
    callHost('UpdateShapes', JSON.stringify(getShapes().map(shapeToModel)));
}

function canvasMouseDownHandler(e) {
    // With a drawing tool chosen, a click on an empty spot places the shape there.
    if (shapeType && !e.target) {
        var p = canvas.getPointer(e.e);
        addShape(p.x, p.y);
    }
}

function canvasDoubleClickHandler(e) {
    if (e.target && e.target.id)
        callHost('OnShapeDoubleClick');
}

function onLongTouch() {
    callHost('OnCanvasLongTouched');
}

// Shows the background photo at its own size and tells the host that size.
function loadBackground() {
    callHost('GetBackgroundPhoto').then(function (data) {
        if (!data)
            return;
        fabric.Image.fromURL(data, function (img) {
            callHost('SetBackgroundWidth', img.width);
            callHost('SetBackgroundHeight', img.height);
            canvas.setWidth(img.width);
            canvas.setHeight(img.height);
            canvas.setBackgroundImage(img, canvas.requestRenderAll.bind(canvas));
        });
    });
}
