// Run by the host once the page has loaded, ahead of the shapes it draws.
canvas = new fabric.Canvas('canvas', { selection: false, preserveObjectStacking: true });
canvas.setWidth(window.innerWidth);
canvas.setHeight(window.innerHeight);
canvas.on('selection:created', objectSelectedHandler);
canvas.on('object:modified', objectModifiedHandler);
canvas.on('mouse:down', canvasMouseDownHandler);
canvas.on('mouse:dblclick', canvasDoubleClickHandler);
initLongTouch(canvas.upperCanvasEl, onLongTouch);
loadBackground();
