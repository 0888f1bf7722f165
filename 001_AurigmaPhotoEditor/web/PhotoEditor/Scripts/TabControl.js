Type.registerNamespace('PhotoEditor');

PhotoEditor.TabControl = function () {
    PhotoEditor.TabControl.initializeBase(this);
};

PhotoEditor.TabControl.prototype = {
    get__tabControlId: function () { return this._tabControlId; },
    set__tabControlId: function (v) { this._tabControlId = v; },
    get__selectedIndex: function () { return this._selectedIndex; },
    set__selectedIndex: function (v) { this._selectedIndex = v; },
    initialize: function () {
        PhotoEditor.TabControl.callBaseMethod(this, 'initialize');
        var me = this, c = $get(this._tabControlId).childNodes, h, i, t;
        for (i = 0; i < c.length; i++) {
            if (c[i].className == 'Body') this._body = c[i];
            if (c[i].className == 'Header') h = c[i];
        }
        if (h.tagName == 'SELECT') {
            h.selectedIndex = +this._selectedIndex;
            $addHandler(h, 'change', function () { me.select(h.selectedIndex); });
        }
        else for (i = 0; t = this._caption(i); i++)
            $addHandler(t, 'click', Function.createCallback(function (e, n) { me.select(n); }, i));
        this.select(+this._selectedIndex);
    },
    _caption: function (i) {
        return $get(this._tabControlId + '_tab' + i);
    },
    // Shows the n-th element of the Body and marks its caption.
    select: function (n) {
        var c = this._body.childNodes, k = 0, i, t;
        for (i = 0; i < c.length; i++) if (c[i].nodeType == 1) c[i].style.display = k++ == n ? '' : 'none';
        for (i = 0; t = this._caption(i); i++) Sys.UI.DomElement[i == n ? 'addCssClass' : 'removeCssClass'](t, 'Selected');
    }
};
PhotoEditor.TabControl.registerClass('PhotoEditor.TabControl', Sys.Component);

PhotoEditor.TabControlSelect = function () {
    PhotoEditor.TabControlSelect.initializeBase(this);
};
PhotoEditor.TabControlSelect.registerClass('PhotoEditor.TabControlSelect', PhotoEditor.TabControl);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
