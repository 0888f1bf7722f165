Type.registerNamespace('PhotoEditor');
Type.registerNamespace('PhotoEditor.Effects');

// Defines a client class with get_/set_ accessors for the descriptor's properties; _init runs in initialize and
// _load on Sys.Application load.
PhotoEditor._class = function (name, base, props, proto) {
    var t = function (e) { t.initializeBase(this, e ? [e] : null); }, p = name.split('.'), o = window;
    for (var i = 0; i < p.length - 1; i++) o = o[p[i]];
    o[p[i]] = t;
    t.prototype = proto;
    Array.forEach(props.split(' '), function (n) {
        proto['get_' + n] = function () { return this[n]; };
        proto['set_' + n] = function (v) { this[n] = v; };
    });
    proto.initialize = function () {
        t.callBaseMethod(this, 'initialize');
        if (this._init) this._init();
        if (this._load) Sys.Application.add_load(Function.createDelegate(this, this._load));
    };
    t.registerClass(name, base);
};

PhotoEditor._mark = function (e, on) {
    if (e) Sys.UI.DomElement[on ? 'addCssClass' : 'removeCssClass'](e, 'Selected');
};

PhotoEditor._class('PhotoEditor.PhotoEditorController', Sys.Component,
    'effects groups types effectRenderGroups _bitmapWidth _bitmapHeight _sourceBitmapWidth _culture _uiCulture _zoomMode ' +
    '_showExitMessage _exitMessage _qualityMeterId _tabControlId _bitmapViewerId _rectangleRubberbandId _hiddenFieldParamsId _editingParams', {
    _load: function () {
        var me = this, p = this._editingParams, a = p ? JSON.parse(p) : [this._bitmapWidth, this._bitmapHeight], k = 2;
        this._header = [a[0] + '', a[1] + ''];
        this._blocks = [];
        for (var i = 0; i < this.effects.length; i++) {
            var n = k < a.length ? +a[k + 1] : 0;
            this._blocks.push({ enabled: a[k] == 'true', values: a.slice(k + 2, k + 2 + n) });
            k += n + 2;
        }
        this._saved = this._update();
        $addHandler(this._field().form, 'submit', function () { window.onbeforeunload = null; });
        window.onbeforeunload = function () {
            if (me._showExitMessage && me._update() != me._saved && me._blocks.some(function (b) { return b.enabled; }))
                return me._exitMessage;
        };
        if (p) window.setTimeout(function () {
            for (var i = 0; i < me.effects.length; i++) {
                var c = $find(me.effects[i]);
                if (c && c.restore) c.restore(me._blocks[i].enabled, me._blocks[i].values.slice());
            }
            me.render();
        }, 0);
    },
    _field: function () {
        return document.getElementsByName(this._hiddenFieldParamsId)[0] || $get(this._hiddenFieldParamsId);
    },
    // The parameter array; f(i) false leaves effect i off. Without f, also written to the hidden field.
    _array: function (f) {
        var a = this._header.slice();
        for (var i = 0, b; b = this._blocks[i]; i++) {
            a.push(String(b.enabled && (!f || f(i))), String(b.values.length));
            for (var j = 0; j < b.values.length; j++) a.push(String(b.values[j]));
        }
        return a;
    },
    _update: function () {
        return this._field().value = JSON.stringify(this._array());
    },
    setEffect: function (effect, enabled, values) {
        var i = Array.indexOf(this.effects, effect.get_id()), g = this.groups;
        this._blocks[i] = { enabled: enabled, values: values.slice() };
        if (enabled) for (var j = 0; j < g.length; j++) if (j != i && g[j] == g[i] && this._blocks[j].enabled) {
            this._blocks[j] = { enabled: false, values: [] };
            var c = $find(this.effects[j]);
            if (c && c.restore) c.restore(false, []);
        }
        this._update();
        this.render();
    },
    getEffect: function (effect) {
        var b = this._blocks[Array.indexOf(this.effects, effect.get_id())];
        return { enabled: b.enabled, values: b.values.slice() };
    },
    render: function (callback) {
        this.renderWith(null, null, callback);
    },
    renderWith: function (renderGroups, except, callback) {
        var me = this, v = this.get_bitmapViewer();
        v.invokeRemoteMethod('ApplyEffects', [this._array(function (i) {
            return (!renderGroups || Array.contains(renderGroups, me.effectRenderGroups[i])) && (!except || me.effects[i] != except.get_id());
        })], function (error) {
            if (error) alert(error);
            if (me._zoomMode) v.set_zoomMode(me._zoomMode);
            if (callback) callback();
        });
    },
    get_bitmapViewer: function () { return $find(this._bitmapViewerId); },
    get_rectangleRubberband: function () { return $find(this._rectangleRubberbandId); },
    get_qualityMeter: function () { return $find(this._qualityMeterId); },
    get_previewWidth: function () { return +this._header[0]; },
    get_previewHeight: function () { return +this._header[1]; },
    get_sourceBitmapWidth: function () { return this._sourceBitmapWidth; },
    showCropQuality: function (width, printWidthCm) {
        var q = this.get_qualityMeter();
        if (q) q.setResolution(width == null ? null : width * this._sourceBitmapWidth / this.get_previewWidth() / (printWidthCm / 2.54));
    }
});

PhotoEditor._class('PhotoEditor.ControlPanel', Sys.Component,
    '_bitmapViewerId _pointerButtonId _panButtonId _panNavigatorId _zoomInButtonId _zoomInNavigatorId _zoomOutButtonId ' +
    '_zoomOutNavigatorId _zoomRectangleButtonId _zoomRectangleNavigatorId', {
    _load: function () {
        var v = $find(this._bitmapViewerId), b = [[this._pointerButtonId, ''], [this._panButtonId, this._panNavigatorId],
            [this._zoomInButtonId, this._zoomInNavigatorId], [this._zoomOutButtonId, this._zoomOutNavigatorId],
            [this._zoomRectangleButtonId, this._zoomRectangleNavigatorId]];
        var mark = function () {
            Array.forEach(b, function (x) { PhotoEditor._mark($get(x[0]), x[1] == (v.get_navigator() || '')); });
        };
        Array.forEach(b, function (x) {
            if (x[0]) $addHandler($get(x[0]), 'click', function () { v.set_navigator(x[1]); mark(); });
        });
        mark();
    }
});

PhotoEditor._class('PhotoEditor.StatusPanel', Sys.UI.Control, '_bitmapViewerId', {
    _load: function () {
        var e = this.get_element(), v = $find(this._bitmapViewerId), f = function () {
            e.innerHTML = v.get_status() == 'Busy' ? 'Working...' :
                'Zoom: ' + Math.round(v.get_zoom() * 100) + '% &nbsp; Size: ' + v.get_bitmapWidth() + ' x ' + v.get_bitmapHeight() + ' px';
        };
        v.add_statusChanged(f);
        v.add_zoomed(f);
        v.add_imageChanged(f);
        f();
    }
});

PhotoEditor._class('PhotoEditor.QualityMeter', Sys.Component, '_qualityMeterElementId _rulerId _sliderId _maximumResolution _resolution', {
    setResolution: function (dpi) {
        var s = $get(this._sliderId), r = $get(this._rulerId), m = this._maximumResolution;
        s.className = dpi == null ? 'SliderDisabled' : 'Slider';
        if (dpi != null) s.style.left = r.offsetLeft + Math.round(Math.min(dpi, m) / m * r.offsetWidth) + 'px';
    }
});

PhotoEditor._class('PhotoEditor.Effects.SimpleEffect', Sys.Component, '_controllerId _containerId _buttonId _captionId', {
    _load: function () {
        var me = this, c = $find(this._controllerId), f = function () {
            var on = !c.getEffect(me).enabled;
            c.setEffect(me, on, []);
            me.restore(on);
        };
        $addHandler($get(this._buttonId), 'click', f);
        if ($get(this._captionId)) $addHandler($get(this._captionId), 'click', f);
    },
    restore: function (enabled) {
        PhotoEditor._mark($get(this._buttonId), enabled);
    }
});

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
