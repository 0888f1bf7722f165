// Stand-in for the imaging library's web controls, client side: the bitmap viewer and its navigators.
Type.registerNamespace("Aurigma.GraphicsMill.AjaxControls");
(function () {
var A = Aurigma.GraphicsMill.AjaxControls;

// Adds plain get_/set_ accessors of this._name for every name that has none yet.
A.addAccessors = function (type, names) {
    var p = type.prototype;
    for (var i = 0; i < names.length; i++) (function (n) {
        if (!p["get_" + n]) p["get_" + n] = function () { return this["_" + n]; };
        if (!p["set_" + n]) p["set_" + n] = function (v) { this["_" + n] = v; };
    })(names[i]);
};

// Follows the mouse over the document until the button is released.
A.drag = function (move, up) {
    var u = function (e) {
        document.removeEventListener("mousemove", move);
        document.removeEventListener("mouseup", u);
        if (up) up(e);
    };
    document.addEventListener("mousemove", move);
    document.addEventListener("mouseup", u);
};

A.BitmapViewer = function (element) {
    A.BitmapViewer.initializeBase(this, [element]);
    this._zoom = 1;
    this._zoomMode = 0;
    this._status = "Ready";
    this._navigator = "";
    this._x = this._y = 0;
};
A.BitmapViewer.prototype = {
    initialize: function () {
        A.BitmapViewer.callBaseMethod(this, "initialize");
        var t = this, e = this.get_element();
        this._img = e.getElementsByTagName("img")[0];
        this._img.ondragstart = function () { return false; };
        e.addEventListener("click", function (ev) {
            var b = t.controlToBitmap(t._point(ev));
            if (!t._navigator && b.x >= 0 && b.y >= 0 && b.x < t._bitmapWidth && b.y < t._bitmapHeight)
                t._raise("click", { x: Math.floor(b.x), y: Math.floor(b.y) });
        });
        this._fit();
    },
    set_zoom: function (z) {
        var e = this.get_element(), c = { x: e.clientWidth / 2, y: e.clientHeight / 2 };
        this._zoomAt(z, c, c);
    },
    set_zoomMode: function (m) {
        this._zoomMode = m;
        this._fit();
    },
    set_navigator: function (id) {
        var n = this._navigator && $find(this._navigator);
        if (n) n.disconnect();
        this._navigator = id || "";
        n = this._navigator && $find(this._navigator);
        if (n) n.connect(this);
    },
    bitmapToControl: function (p) {
        var e = this.get_element();
        return { x: p.x * this._zoom + this._x - e.scrollLeft, y: p.y * this._zoom + this._y - e.scrollTop };
    },
    controlToBitmap: function (p) {
        var e = this.get_element();
        return { x: (p.x + e.scrollLeft - this._x) / this._zoom, y: (p.y + e.scrollTop - this._y) / this._zoom };
    },
    invokeRemoteMethod: function (name, args, callback) {
        var t = this, f = window.theForm && theForm.WebForm_InitCallback ? theForm : window;
        var done = function (r) { t._setStatus("Ready"); if (callback) callback(r); };
        // Re-reads the form so that the current hidden fields and view state are posted.
        f.__theFormPostData = "";
        f.__theFormPostCollection = [];
        f.WebForm_InitCallback();
        this._setStatus("Busy");
        f.WebForm_DoCallback(this._callbackId, Sys.Serialization.JavaScriptSerializer.serialize({ method: name, args: args }), function (s) {
            var r = Sys.Serialization.JavaScriptSerializer.deserialize(s);
            t._bitmapWidth = r.width;
            t._bitmapHeight = r.height;
            if (!r.url) return done(r.result);
            t._img.onload = function () {
                t._img.onload = null;
                t._fit();
                t._raise("imageChanged");
                done(r.result);
            };
            t._img.src = r.url;
        }, null, done, true);
    },
    // Mouse position in px inside the element.
    _point: function (ev) {
        var e = this.get_element(), r = e.getBoundingClientRect();
        return { x: ev.clientX - r.left - e.clientLeft, y: ev.clientY - r.top - e.clientTop };
    },
    _raise: function (name, args) {
        var h = this.get_events().getHandler(name);
        if (h) h(this, args || Sys.EventArgs.Empty);
    },
    _setStatus: function (s) {
        this._status = s;
        this._raise("statusChanged");
    },
    // Sets the zoom from the zoom mode, then lays the image out.
    _fit: function () {
        var e = this.get_element(), m = this._zoomMode, w = this._bitmapWidth, h = this._bitmapHeight;
        if (!this._img || !w || !h) return;
        if (m == 1 || m == 2) {
            this._img.style.display = "none";
            this._zoom = Math.min(e.clientWidth / w, e.clientHeight / h, m == 2 ? 1 : Infinity);
            this._img.style.display = "";
        }
        else if (m == 3)
            this._zoom = 1;
        this._layout();
        if (m == 3) {
            e.scrollLeft = (e.scrollWidth - e.clientWidth) / 2;
            e.scrollTop = (e.scrollHeight - e.clientHeight) / 2;
        }
    },
    // Zooms to z, moving bitmap point under control point p to control point q.
    _zoomAt: function (z, p, q) {
        var e = this.get_element(), b = this.controlToBitmap(p);
        this._zoomMode = 0;
        this._zoom = Math.max(0.05, Math.min(z, 16));
        this._layout();
        p = this.bitmapToControl(b);
        e.scrollLeft += p.x - q.x;
        e.scrollTop += p.y - q.y;
    },
    _layout: function () {
        var e = this.get_element(), s = this._img.style, a = this._viewportAlignment,
            w = Math.round(this._bitmapWidth * this._zoom), h = Math.round(this._bitmapHeight * this._zoom);
        this._x = Math.max(0, Math.floor((e.clientWidth - w) * (a % 3) / 2));
        this._y = Math.max(0, Math.floor((e.clientHeight - h) * Math.floor(a / 3) / 2));
        s.left = this._x + "px";
        s.top = this._y + "px";
        s.width = w + "px";
        s.height = h + "px";
        this._raise("zoomed");
    }
};
A.addAccessors(A.BitmapViewer, ["bitmapWidth", "bitmapHeight", "zoom", "zoomMode", "viewportAlignment", "callbackId", "navigator", "status"]);
(function (p, names) {
    for (var i = 0; i < names.length; i++) (function (n) {
        p["add_" + n] = function (h) { this.get_events().addHandler(n, h); };
    })(names[i]);
})(A.BitmapViewer.prototype, ["statusChanged", "zoomed", "imageChanged", "click"]);
A.BitmapViewer.registerClass("Aurigma.GraphicsMill.AjaxControls.BitmapViewer", Sys.UI.Control);

// A navigator takes the mouse of the viewer it is connected to; subclasses define
// _down(p), _move(p, start) and _up(p, start) with points in viewer control px.
A.Navigator = function () {
    A.Navigator.initializeBase(this);
};
A.Navigator.prototype = {
    connect: function (viewer) {
        var t = this, e = viewer.get_element();
        this._viewer = viewer;
        this._handler = function (ev) {
            var p = viewer._point(ev);
            if (ev.button || p.x >= e.clientWidth || p.y >= e.clientHeight) return;
            ev.preventDefault();
            t._down(p);
            A.drag(function (ev) { t._move(viewer._point(ev), p); }, function (ev) { t._up(viewer._point(ev), p); });
        };
        e.addEventListener("mousedown", this._handler);
        e.style.cursor = this._cursor;
    },
    disconnect: function () {
        var e = this._viewer.get_element();
        e.removeEventListener("mousedown", this._handler);
        e.style.cursor = "";
        this._viewer = null;
    },
    _down: function () { },
    _move: function () { },
    _up: function () { }
};
A.Navigator.registerClass("Aurigma.GraphicsMill.AjaxControls.Navigator", Sys.Component);

A.PanNavigator = function () {
    A.PanNavigator.initializeBase(this);
    this._cursor = "move";
};
A.PanNavigator.prototype = {
    _down: function () {
        var e = this._viewer.get_element();
        this._scroll = { x: e.scrollLeft, y: e.scrollTop };
    },
    _move: function (p, start) {
        var e = this._viewer.get_element();
        e.scrollLeft = this._scroll.x + start.x - p.x;
        e.scrollTop = this._scroll.y + start.y - p.y;
    }
};
A.PanNavigator.registerClass("Aurigma.GraphicsMill.AjaxControls.PanNavigator", A.Navigator);

A.ZoomInNavigator = function () {
    A.ZoomInNavigator.initializeBase(this);
    this._cursor = "zoom-in";
    this._factor = 1.5;
};
A.ZoomInNavigator.prototype = {
    _up: function (p) { this._viewer._zoomAt(this._viewer._zoom * this._factor, p, p); }
};
A.ZoomInNavigator.registerClass("Aurigma.GraphicsMill.AjaxControls.ZoomInNavigator", A.Navigator);

A.ZoomOutNavigator = function () {
    A.ZoomOutNavigator.initializeBase(this);
    this._cursor = "zoom-out";
    this._factor = 1 / 1.5;
};
A.ZoomOutNavigator.registerClass("Aurigma.GraphicsMill.AjaxControls.ZoomOutNavigator", A.ZoomInNavigator);

A.ZoomRectangleNavigator = function () {
    A.ZoomRectangleNavigator.initializeBase(this);
    this._cursor = "crosshair";
};
A.ZoomRectangleNavigator.prototype = {
    _down: function (p) {
        this._box = document.createElement("div");
        this._box.style.cssText = "position:absolute;border:1px dashed #000";
        this._viewer.get_element().appendChild(this._box);
        this._move(p, p);
    },
    _move: function (p, start) {
        var e = this._viewer.get_element(), s = this._box.style;
        s.left = Math.min(p.x, start.x) + e.scrollLeft + "px";
        s.top = Math.min(p.y, start.y) + e.scrollTop + "px";
        s.width = Math.abs(p.x - start.x) + "px";
        s.height = Math.abs(p.y - start.y) + "px";
    },
    _up: function (p, start) {
        var v = this._viewer, e = v.get_element(), w = Math.abs(p.x - start.x), h = Math.abs(p.y - start.y);
        e.removeChild(this._box);
        if (w > 3 && h > 3)
            v._zoomAt(v._zoom * Math.min(e.clientWidth / w, e.clientHeight / h),
                { x: (p.x + start.x) / 2, y: (p.y + start.y) / 2 }, { x: e.clientWidth / 2, y: e.clientHeight / 2 });
    }
};
A.ZoomRectangleNavigator.registerClass("Aurigma.GraphicsMill.AjaxControls.ZoomRectangleNavigator", A.Navigator);
})();

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
