// Press and hold: a touch or left button held still for longTouchDelay ms calls the callback.
var longTouchDelay = 800;

function initLongTouch(element, callback) {
    var timer = null;
    var startX = 0;
    var startY = 0;

    function cancel() {
        if (timer) {
            clearTimeout(timer);
            timer = null;
        }
    }
    function start(e) {
        if (!e.touches && e.button !== 0)
            return;
        var p = e.touches ? e.touches[0] : e;
        startX = p.clientX;
        startY = p.clientY;
        cancel();
        timer = setTimeout(function () {
            timer = null;
            callback();
        }, longTouchDelay);
    }
    function move(e) {
        if (!timer)
            return;
        var p = e.touches ? e.touches[0] : e;
        if (Math.abs(p.clientX - startX) > 10 || Math.abs(p.clientY - startY) > 10)
            cancel();
    }

    element.addEventListener('touchstart', start, { passive: true });
    element.addEventListener('touchmove', move, { passive: true });
    element.addEventListener('touchend', cancel);
    element.addEventListener('touchcancel', cancel);
    element.addEventListener('mousedown', start);
    element.addEventListener('mousemove', move);
    element.addEventListener('mouseup', cancel);
    element.addEventListener('mouseleave', cancel);
}
