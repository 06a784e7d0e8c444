// Browser side of FenraNix.UI.BlazorForms: only the functions the C# calls by name.
window.FenraNix = window.FenraNix || {};
(function (F) {
    var app = null;
    var keys = [];

    F.AppContext = {
        // Keeps the app's .NET reference, reports the window size, returns the user agent.
        register: function (ref) {
            app = ref;
            var report = function () { if (app) app.invokeMethodAsync('OnWindowSizeChanged', window.innerWidth, window.innerHeight); };
            window.addEventListener('resize', report);
            report();
            return navigator.userAgent;
        },
        unregister: function () { app = null; }
    };

    // Key names as UIKeyHelper.ToCode writes them: modifiers joined by '+', then the key.
    function keyName(e) {
        var parts = [];
        if (e.ctrlKey) parts.push('Ctrl');
        if (e.altKey) parts.push('Alt');
        if (e.shiftKey) parts.push('Shift');
        var k = e.key.length === 1 ? e.key.toUpperCase() : e.key;
        if (k === 'Esc') k = 'Escape';
        parts.push(k);
        return parts.join('+');
    }
    F.Hotkeys = {
        replaceItems: function (items) { keys = items || []; }
    };
    document.addEventListener('keydown', function (e) {
        if (!app) return;
        var name = keyName(e);
        if (keys.indexOf(name) < 0) return;
        e.preventDefault();
        var active = document.activeElement;
        app.invokeMethodAsync('OnHotkey', name, active && active.id ? active.id : null);
    });

    F.Utils = {
        goTo: function (focusElementId, scrollToViewElementId) {
            var s = scrollToViewElementId && document.getElementById(scrollToViewElementId);
            if (s) s.scrollIntoView({ block: 'nearest' });
            var f = focusElementId && document.getElementById(focusElementId);
            if (f && f.focus) f.focus();
        },
        // The textarea grows with its text; registering twice keeps one handler.
        registerAutoResizeTextarea: function (element) {
            if (!element) return;
            var resize = function () { element.style.height = 'auto'; element.style.height = element.scrollHeight + 'px'; };
            if (!element.fnxAutoResize) {
                element.fnxAutoResize = resize;
                element.addEventListener('input', resize);
            }
            resize();
        }
    };
})(window.FenraNix);
