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

    // Files chosen in file inputs by id. They are kept apart from the input element, since the
    // editor's input is rendered anew (and so loses its properties) while its file is read.
    var files = {}, nextFileId = 0;
    // A file of the input, as FileListEntryImpl reads it.
    function fileEntry(file) {
        var id = ++nextFileId;
        files[id] = file;
        return { id: id, lastModified: new Date(file.lastModified).toISOString(), name: file.name, size: file.size, type: file.type, relativePath: file.webkitRelativePath || null };
    }
    F.InputFile = {
        // Reports the chosen files to the editor's NotifyChange; init runs again after each
        // render, so only the editor reference is renewed then. A new choice drops the files of
        // the input's previous one.
        init: function (element, ref) {
            if (!element) return;
            element.fnxInputFile = ref;
            if (element.fnxFileIds) return;
            element.fnxFileIds = [];
            element.addEventListener('change', function () {
                element.fnxFileIds.forEach(function (id) { delete files[id]; });
                var entries = Array.prototype.map.call(element.files, function (file) { return fileEntry(file); });
                element.fnxFileIds = entries.map(function (x) { return x.id; });
                if (element.fnxInputFile) element.fnxInputFile.invokeMethodAsync('NotifyChange', entries);
            });
        },
        // The bytes [position, position + count) of the file.
        readFileData: function (element, fileId, position, count) {
            return files[fileId].slice(position, position + count).arrayBuffer()
                .then(function (buffer) { return new Uint8Array(buffer); });
        },
        // The image scaled down to fit maxWidth x maxHeight, in the format (a MIME type), as a new
        // file.
        toImageFile: function (element, fileId, format, maxWidth, maxHeight) {
            var file = files[fileId];
            return createImageBitmap(file).then(function (image) {
                var scale = Math.min(1, maxWidth / image.width, maxHeight / image.height);
                var canvas = document.createElement('canvas');
                canvas.width = Math.round(image.width * scale);
                canvas.height = Math.round(image.height * scale);
                canvas.getContext('2d').drawImage(image, 0, 0, canvas.width, canvas.height);
                return new Promise(function (resolve) { canvas.toBlob(resolve, format); });
            }).then(function (blob) {
                return fileEntry(new File([blob], file.name, { type: blob.type, lastModified: file.lastModified }));
            });
        }
    };

    // Workspace: a tab header (page-id) dragged onto a container (group-id) docks the page inside
    // it or at the edge it is dropped near, shown by the backstage box; dropped onto another tab
    // header it takes that page's place. A splitter resizes its two neighbours. Focus inside a
    // page's content activates the page.
    var WS_GROUP = 'elmevex-ws-it', WS_SPLITTER = 'elmevex-ws-sp';
    function wsCall(root, name, args) {
        var ref = root.fnxWorkspace;
        if (ref) ref.invokeMethodAsync.apply(ref, [name].concat(args));
    }
    // 0 inside, 1 left, 2 top, 3 right, 4 bottom: the outer quarter of a side docks at that side.
    function wsDockIndex(rect, x, y) {
        var px = (x - rect.left) / rect.width, py = (y - rect.top) / rect.height;
        if (px < 0.25) return 1;
        if (px > 0.75) return 3;
        if (py < 0.25) return 2;
        if (py > 0.75) return 4;
        return 0;
    }
    function wsDropTarget(root, x, y) {
        var hit = document.elementFromPoint(x, y);
        if (!hit || !root.contains(hit)) return null;
        var header = hit.closest('[page-id]');
        if (header && root.contains(header)) return { header: header };
        var container = hit.closest('.' + WS_GROUP + '[group-id]');
        if (!container || !root.contains(container) || !container.querySelector(':scope > .elmevex-pc')) return null;
        var rect = container.getBoundingClientRect();
        return { container: container, rect: rect, dock: wsDockIndex(rect, x, y) };
    }
    function wsShowBackstage(root, target) {
        var box = root.querySelector(':scope > .elmevex-ws-bs');
        if (!box) return;
        if (!target || !target.container) { box.style.display = 'none'; return; }
        var r = target.rect, o = root.getBoundingClientRect();
        var left = r.left - o.left, top = r.top - o.top, width = r.width, height = r.height;
        if (target.dock === 1) width /= 2;
        if (target.dock === 3) { left += width / 2; width /= 2; }
        if (target.dock === 2) height /= 2;
        if (target.dock === 4) { top += height / 2; height /= 2; }
        box.style.left = left + 'px'; box.style.top = top + 'px';
        box.style.width = width + 'px'; box.style.height = height + 'px';
        box.style.display = 'block';
    }
    function wsStartPageDrag(root, header, e) {
        var pageId = parseInt(header.getAttribute('page-id'), 10), startX = e.clientX, startY = e.clientY, dragging = false, target = null;
        function move(ev) {
            if (!dragging && Math.abs(ev.clientX - startX) + Math.abs(ev.clientY - startY) < 6) return;
            dragging = true;
            target = wsDropTarget(root, ev.clientX, ev.clientY);
            wsShowBackstage(root, target);
        }
        function up() {
            document.removeEventListener('pointermove', move);
            document.removeEventListener('pointerup', up);
            wsShowBackstage(root, null);
            if (!dragging || !target) return;
            if (target.header) {
                var destinationId = parseInt(target.header.getAttribute('page-id'), 10);
                if (destinationId !== pageId) wsCall(root, 'OnPageReordered', [pageId, destinationId]);
            } else {
                wsCall(root, 'OnPageMoved', [pageId, parseInt(target.container.getAttribute('group-id'), 10), target.dock]);
            }
        }
        document.addEventListener('pointermove', move);
        document.addEventListener('pointerup', up);
    }
    function wsStartResize(root, splitter, e) {
        var a = splitter.previousElementSibling, b = splitter.nextElementSibling;
        if (!a || !b) return;
        var vertical = splitter.parentElement.classList.contains('elmevex-ws-gr-v');
        var size = function (el) { var r = el.getBoundingClientRect(); return vertical ? r.height : r.width; };
        var share = (parseFloat(a.style.flexGrow) || 0) + (parseFloat(b.style.flexGrow) || 0);
        var startA = size(a), total = startA + size(b), start = vertical ? e.clientY : e.clientX, aSize = null;
        e.preventDefault();
        function move(ev) {
            var pixels = Math.min(total, Math.max(0, startA + (vertical ? ev.clientY : ev.clientX) - start));
            aSize = share * pixels / total;
            a.style.flexGrow = aSize;
            b.style.flexGrow = share - aSize;
        }
        function up() {
            document.removeEventListener('pointermove', move);
            document.removeEventListener('pointerup', up);
            if (aSize !== null) wsCall(root, 'OnGroupResize', [splitter.getAttribute('splitter-id'), aSize, share - aSize]);
        }
        document.addEventListener('pointermove', move);
        document.addEventListener('pointerup', up);
    }
    F.Workspace = {
        // Runs after every render: the listeners are added once, the script object is renewed.
        init: function (element, ref) {
            if (!element) return;
            element.fnxWorkspace = ref;
            if (element.fnxWorkspaceInit) return;
            element.fnxWorkspaceInit = true;
            element.addEventListener('pointerdown', function (e) {
                if (e.button !== 0) return;
                var splitter = e.target.closest('.' + WS_SPLITTER);
                if (splitter && element.contains(splitter)) { wsStartResize(element, splitter, e); return; }
                var header = e.target.closest('[page-id]');
                if (header && element.contains(header)) wsStartPageDrag(element, header, e);
            });
            // The header's link would start the browser's own drag of the link instead.
            element.addEventListener('dragstart', function (e) {
                if (e.target.closest && e.target.closest('[page-id]')) e.preventDefault();
            });
            element.addEventListener('focusin', function (e) {
                var content = e.target.closest('.elmevex-pc-c');
                if (!content || !element.contains(content)) return;
                var tabs = content.parentElement;
                var index = Array.prototype.indexOf.call(tabs.querySelectorAll(':scope > .elmevex-pc-c'), content);
                var header = tabs.querySelectorAll('[page-id]')[index];
                if (header) wsCall(element, 'OnPageFocused', [parseInt(header.getAttribute('page-id'), 10)]);
            });
        }
    };
    // Scheduler: grid cells (td with start and end in minutes, and resource when grouped) and,
    // in a container after each grid, the items (index, start, end, resource; margin-start and
    // margin-end, fractions of a cell's width, for the items of the hours grid). An item goes over
    // the cells it overlaps; the items of a day grid (all-day row, month) are stacked in lanes.
    var SC_LANE = 22;
    function scNum(el, name) { return parseInt(el.getAttribute(name), 10); }
    function scResource(el) { var r = el.getAttribute('resource'); return r === null ? null : parseInt(r, 10); }
    function scCellAt(grid, x, y) {
        var hits = document.elementsFromPoint(x, y);
        for (var i = 0; i < hits.length; i++)
            if (hits[i].matches('td[start]') && grid.contains(hits[i])) return hits[i];
        return null;
    }
    function scPlace(grid, container) {
        if (!grid || !container) return;
        grid.fnxItems = container;
        container.fnxGrid = grid;
        var cells = Array.prototype.slice.call(grid.querySelectorAll('td[start]'));
        var items = Array.prototype.slice.call(container.querySelectorAll(':scope > [index]'));
        var lanes = new Map();
        var placed = items.map(function (item) {
            var s = scNum(item, 'start'), e = scNum(item, 'end'), r = item.getAttribute('resource');
            var over = cells.filter(function (c) { return c.getAttribute('resource') === r && scNum(c, 'end') > s && scNum(c, 'start') < e; });
            var p = { item: item, s: s, e: e, cells: over, timed: item.hasAttribute('margin-start') };
            if (over.length && !p.timed) {
                // The first lane of the cells' row free of the item's time.
                var row = over[0].parentElement, rowLanes = lanes.get(row) || [];
                lanes.set(row, rowLanes);
                p.lane = 0;
                while (rowLanes[p.lane] && rowLanes[p.lane].some(function (o) { return o.e > s && o.s < e && o.r === r; })) p.lane++;
                (rowLanes[p.lane] = rowLanes[p.lane] || []).push({ s: s, e: e, r: r });
                p.top = over[0].textContent ? SC_LANE : 0;
            }
            return p;
        });
        lanes.forEach(function (rowLanes, row) {
            var top = row.querySelector('td[start]').textContent ? SC_LANE : 0;
            row.style.height = (top + rowLanes.length * SC_LANE + 4) + 'px';
        });
        var origin = container.getBoundingClientRect();
        placed.forEach(function (p) {
            var style = p.item.style;
            style.display = p.cells.length ? '' : 'none';
            if (!p.cells.length) return;
            var first = p.cells[0].getBoundingClientRect(), last = p.cells[p.cells.length - 1].getBoundingClientRect();
            var left, right, top, bottom;
            if (p.timed) {
                var fs = scNum(p.cells[0], 'start'), fe = scNum(p.cells[0], 'end');
                var ls = scNum(p.cells[p.cells.length - 1], 'start'), le = scNum(p.cells[p.cells.length - 1], 'end');
                top = first.top + first.height * Math.max(0, p.s - fs) / (fe - fs);
                bottom = last.bottom - last.height * Math.max(0, le - p.e) / (le - ls);
                left = first.left + first.width * parseFloat(p.item.getAttribute('margin-start'));
                right = first.right - first.width * parseFloat(p.item.getAttribute('margin-end'));
            } else {
                top = first.top + p.top + p.lane * SC_LANE;
                bottom = top + SC_LANE - 2;
                left = first.left;
                right = last.right;
            }
            style.position = 'absolute';
            style.left = (left - origin.left + 1) + 'px';
            style.top = (top - origin.top + 1) + 'px';
            style.width = Math.max(0, right - left - 2) + 'px';
            style.height = Math.max(0, bottom - top - 2) + 'px';
        });
    }
    // A click on an item, a drag over the cells of a grid (a new item there) and a drag of an item
    // onto a cell (the item moved by as much as that cell is from the one it was taken at) are
    // reported to the control. An item cut at the shown range is not moved: its time is not
    // all shown.
    function scStartDrag(root, e) {
        var item = e.target.closest('[index]'), container = item && item.parentElement;
        var grid = item ? container.fnxGrid : null, from = null;
        if (item && grid) {
            from = scCellAt(grid, e.clientX, e.clientY);
        } else {
            from = e.target.closest('td[start]');
            for (grid = from; grid && !grid.fnxItems; grid = grid.parentElement);
        }
        if (!grid || !root.contains(grid)) return;
        var startX = e.clientX, startY = e.clientY, dragging = false, ref = root.fnxScheduler;
        e.preventDefault();
        function move(ev) {
            if (Math.abs(ev.clientX - startX) + Math.abs(ev.clientY - startY) >= 6) dragging = true;
        }
        function up(ev) {
            document.removeEventListener('pointermove', move);
            document.removeEventListener('pointerup', up);
            if (!ref) return;
            var index = item ? scNum(item, 'index') : 0;
            if (item && !dragging) { ref.invokeMethodAsync('OnItemClickedAsync', index); return; }
            var to = dragging && from && scCellAt(grid, ev.clientX, ev.clientY);
            if (!to) return;
            if (!item) {
                ref.invokeMethodAsync('OnItemCreatedAsync', scResource(from),
                    Math.min(scNum(from, 'start'), scNum(to, 'start')), Math.max(scNum(from, 'end'), scNum(to, 'end')));
                return;
            }
            // The pieces of an item cut at weeks together give its time.
            var pieces = Array.prototype.slice.call(container.querySelectorAll(':scope > [index="' + index + '"]'));
            var first = pieces.reduce(function (a, x) { return scNum(x, 'start') < scNum(a, 'start') ? x : a; });
            var last = pieces.reduce(function (a, x) { return scNum(x, 'end') > scNum(a, 'end') ? x : a; });
            var s = scNum(first, 'start'), end = scNum(last, 'end'), delta = scNum(to, 'start') - scNum(from, 'start');
            if (!first.hasAttribute('before-start') && !last.hasAttribute('after-end'))
                ref.invokeMethodAsync('OnItemUpdatedAsync', scResource(to), index, s + delta, end + delta);
        }
        document.addEventListener('pointermove', move);
        document.addEventListener('pointerup', up);
    }
    F.Scheduler = {
        // Runs again for a new script object: the listeners are added once.
        init: function (element, ref) {
            if (!element) return;
            element.fnxScheduler = ref;
            if (element.fnxSchedulerInit) return;
            element.fnxSchedulerInit = true;
            element.addEventListener('pointerdown', function (e) { if (e.button === 0) scStartDrag(element, e); });
            window.addEventListener('resize', function () { if (element.fnxRebuild) element.fnxRebuild(); });
        },
        // Places the items of each container over its grid (the month view has one pair).
        rebuildItems: function (grid1, items1, grid2, items2) {
            var rebuild = function () { scPlace(grid1, items1); scPlace(grid2, items2); };
            var root = grid1 && grid1.closest('.fnx-SchedulerControl');
            if (root) root.fnxRebuild = rebuild;
            rebuild();
        }
    };
})(window.FenraNix);
