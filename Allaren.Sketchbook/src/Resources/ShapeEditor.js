// Shapes on the canvas. Positions are the shape's centre in canvas units.

function applyLock(obj) {
    obj.set({
        lockMovementX: readOnly,
        lockMovementY: readOnly,
        lockRotation: readOnly,
        lockScalingX: readOnly,
        lockScalingY: readOnly,
        hasControls: !readOnly
    });
}

function shapeOptions(top, left, id, layerId, angle, fill, stroke) {
    return {
        top: top,
        left: left,
        originX: 'center',
        originY: 'center',
        id: id,
        layerId: layerId,
        angle: angle || 0,
        fill: fill || fillColor,
        stroke: stroke || strokeColor,
        strokeWidth: 2,
        strokeUniform: true
    };
}

function addRect(top, left, height, width, id, layerId, angle, fill, stroke) {
    var options = shapeOptions(top, left, id, layerId, angle, fill, stroke);
    options.width = width;
    options.height = height;
    var rect = new fabric.Rect(options);
    applyLock(rect);
    canvas.add(rect);
    return rect;
}

function addCircle(top, left, radius, id, layerId, angle, scaleX, scaleY, fill, stroke) {
    var options = shapeOptions(top, left, id, layerId, angle, fill, stroke);
    options.radius = radius;
    options.scaleX = scaleX || 1;
    options.scaleY = scaleY || 1;
    var circle = new fabric.Circle(options);
    applyLock(circle);
    canvas.add(circle);
    return circle;
}

// Adds a shape of the chosen tool with the id the host gave it, reports it to the host and
// goes back to the pointer.
function addShape(left, top) {
    if (readOnly || !shapeType || !currentShapeId)
        return;

    var obj = shapeType === 2
        ? addCircle(top, left, 50, currentShapeId, currentLayerId, 0, 1, 1)
        : addRect(top, left, 100, 100, currentShapeId, currentLayerId, 0);
    shapeType = 0;
    currentShapeId = null;

    setActivObjects(obj.id);
    callHost('AddShapeFromString', JSON.stringify(shapeToModel(obj)));
}

// Takes the shapes off the canvas; the host removes them from their layers.
function removeObjects(objects) {
    canvas.discardActiveObject();
    objects.forEach(function (obj) {
        canvas.remove(obj);
        if (obj.id)
            callHost('RemoveShapeFromWorkspace', obj.id).catch(function () { });
    });
    canvas.requestRenderAll();
}

function removeSelected() {
    if (readOnly)
        return;
    removeObjects(canvas.getActiveObjects().filter(function (o) { return !!o.id; }));
}

function removeById(id) {
    removeObjects(getShapes().filter(function (o) { return o.id === id; }));
}

// Selects the shape without reporting the selection back to the host.
function setActivObjects(id) {
    var obj = findById(id);
    if (!obj)
        return;
    var ignore = ignoreSelection;
    ignoreSelection = true;
    canvas.setActiveObject(obj);
    ignoreSelection = ignore;
    canvas.requestRenderAll();
}

function discardAll() {
    canvas.discardActiveObject();
    canvas.requestRenderAll();
}

// Read-only shapes can still be selected, but not moved, turned or resized.
function lockObiectAll(lock) {
    readOnly = lock;
    canvas.getObjects().forEach(applyLock);
    canvas.requestRenderAll();
}
