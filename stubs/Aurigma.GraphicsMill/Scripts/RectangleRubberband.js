// Stand-in for the imaging library's web controls, client side: a rectangle over the bitmap viewer
// that the user moves by dragging it and resizes by its grips.
(function () {
var A = Aurigma.GraphicsMill.AjaxControls;
// Grip positions as fractions of the rectangle's width and height, with their cursors.
var grips = [[0, 0, "nw"], [0.5, 0, "n"], [1, 0, "ne"], [0, 0.5, "w"], [1, 0.5, "e"], [0, 1, "sw"], [0.5, 1, "s"], [1, 1, "se"]];

A.RectangleRubberband = function () {
    A.RectangleRubberband.initializeBase(this);
    this._visible = false;
    this._rectangle = { x: 0, y: 0, width: 0, height: 0 };
    this._ratio = 0;
    this._gripSize = 8;
};
A.RectangleRubberband.prototype = {
    initialize: function () {
        A.RectangleRubberband.callBaseMethod(this, "initialize");
        var t = this;
        this._load = function () {
            Sys.Application.remove_load(t._load);
            t._viewer = $find(t._viewerId);
            t._viewer.add_zoomed(function () { t._draw(); });
            var d = t._box = document.createElement("div");
            d.style.cssText = "position:absolute;display:none;cursor:move;border:1px dashed #fff;outline:1px dashed #000";
            d.addEventListener("mousedown", function (ev) { t._drag(ev, null); });
            for (var i = 0; i < grips.length; i++) (function (g) {
                var c = document.createElement("div");
                c.style.cssText = "position:absolute;background:#fff;border:1px solid #000;box-sizing:border-box;cursor:" + g[2] + "-resize";
                c.addEventListener("mousedown", function (ev) { t._drag(ev, g); });
                d.appendChild(c);
            })(grips[i]);
            t._viewer.get_element().appendChild(d);
            t._draw();
        };
        Sys.Application.add_load(this._load);
    },
    get_rectangle: function () {
        var r = this._rectangle;
        return { x: r.x, y: r.y, width: r.width, height: r.height };
    },
    set_rectangle: function (r) {
        this._rectangle = { x: r.x, y: r.y, width: r.width, height: r.height };
        this._draw();
    },
    set_visible: function (v) {
        this._visible = v;
        this._draw();
    },
    add_changed: function (h) { this.get_events().addHandler("changed", h); },
    _draw: function () {
        var v = this._viewer, d = this._box, r = this._rectangle, g = this._gripSize;
        if (!d) return;
        var w = r.width * v._zoom, h = r.height * v._zoom, s = d.style;
        s.display = this._visible ? "" : "none";
        s.left = v._x + r.x * v._zoom - 1 + "px";
        s.top = v._y + r.y * v._zoom - 1 + "px";
        s.width = w + "px";
        s.height = h + "px";
        for (var i = 0; i < grips.length; i++) {
            s = d.childNodes[i].style;
            s.left = grips[i][0] * w - g / 2 + "px";
            s.top = grips[i][1] * h - g / 2 + "px";
            s.width = s.height = g + "px";
        }
    },
    // Moves the rectangle (grip null) or the sides of the grip while the mouse is down.
    _drag: function (ev, grip) {
        if (ev.button) return;
        ev.stopPropagation();
        ev.preventDefault();
        var t = this, r0 = this.get_rectangle(), x0 = ev.clientX, y0 = ev.clientY,
            W = this._viewer.get_bitmapWidth(), H = this._viewer.get_bitmapHeight(), k = this._ratio;
        A.drag(function (ev) {
            var dx = (ev.clientX - x0) / t._viewer._zoom, dy = (ev.clientY - y0) / t._viewer._zoom,
                x1 = r0.x, y1 = r0.y, x2 = x1 + r0.width, y2 = y1 + r0.height;
            if (!grip) {
                x1 = Math.max(0, Math.min(x1 + dx, W - r0.width));
                y1 = Math.max(0, Math.min(y1 + dy, H - r0.height));
                x2 = x1 + r0.width;
                y2 = y1 + r0.height;
            }
            else {
                var fx = grip[0], fy = grip[1];
                if (fx == 0) x1 = Math.max(0, Math.min(x1 + dx, x2 - 1));
                if (fx == 1) x2 = Math.min(W, Math.max(x2 + dx, x1 + 1));
                if (fy == 0) y1 = Math.max(0, Math.min(y1 + dy, y2 - 1));
                if (fy == 1) y2 = Math.min(H, Math.max(y2 + dy, y1 + 1));
                if (k > 0) {
                    // Holds the ratio inside the bitmap; the opposite sides stay in place.
                    var w = x2 - x1, h = y2 - y1, mw = fx == 0 ? x2 : W - x1, mh = fy == 0 ? y2 : H - y1;
                    if (fy == 0.5) h = w / k; else w = h * k;
                    if (w > mw) { w = mw; h = w / k; }
                    if (h > mh) { h = mh; w = h * k; }
                    if (fx == 0) x1 = x2 - w; else x2 = x1 + w;
                    if (fy == 0) y1 = y2 - h; else y2 = y1 + h;
                }
            }
            t._rectangle = { x: Math.round(x1), y: Math.round(y1), width: Math.round(x2 - x1), height: Math.round(y2 - y1) };
            t._draw();
            var c = t.get_events().getHandler("changed");
            if (c) c(t, Sys.EventArgs.Empty);
        });
    }
};
A.addAccessors(A.RectangleRubberband, ["visible", "rectangle", "ratio", "gripSize", "viewerId"]);
A.RectangleRubberband.registerClass("Aurigma.GraphicsMill.AjaxControls.RectangleRubberband", Sys.Component);
})();

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
