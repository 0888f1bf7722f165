Type.registerNamespace('PhotoEditor.Effects');

PhotoEditor._class('PhotoEditor.Effects.CropEffect', Sys.Component,
    '_controllerId buttonIds renderGroups captionIds widths heights proportionals _albumButtonId _albumCaptionId _portraitButtonId _portraitCaptionId _applyButtonId _cancelButtonId', {
    _init: function() {
        this._format = -1;
        this._portrait = false;
        this._active = false;
        for (var i = 0; i < this.buttonIds.length; i++)
            this._click([this.buttonIds[i], this.captionIds[i]], this._onFormat, i);
        this._click([this._albumButtonId, this._albumCaptionId], this._onOrientation, false);
        this._click([this._portraitButtonId, this._portraitCaptionId], this._onOrientation, true);
        this._click([this._applyButtonId], this._onApply);
        this._click([this._cancelButtonId], this._onCancel);
        this._mark();
    },

    _click: function(ids, method, arg) {
        var h = Function.createCallback(Function.createDelegate(this, method), arg);
        for (var i = 0; i < ids.length; i++)
            if ($get(ids[i])) $addHandler($get(ids[i]), 'click', h);
    },

    _load: function() {
        this._controller = $find(this._controllerId);
        this._rubberband = this._controller.get_rectangleRubberband();
        this._rubberband.add_changed(Function.createDelegate(this, this._showQuality));
    },

    _onFormat: function(e, i) {
        this._format = i;
        this._mark();
        if (this._active) this._fit();
        else {
            this._active = true;
            this._controller.renderWith(this.renderGroups, this, Function.createDelegate(this, this._fit));
        }
    },

    _onOrientation: function(e, portrait) {
        this._portrait = portrait;
        this._mark();
        if (this._active) this._fit();
    },

    // Shows the rubberband over the rendered preview, held to the format's ratio when proportional.
    _fit: function() {
        if (!this._active) return;
        var f = this._format, v = this._controller.get_bitmapViewer();
        var W = v.get_bitmapWidth(), H = v.get_bitmapHeight(), w = W, h = H;
        var pw = this._printWidth(), r = pw / (this.widths[f] + this.heights[f] - pw);
        if (W / H > r) w = H * r; else h = W / r;
        w = Math.round(w * 0.8);
        h = Math.round(h * 0.8);
        this._rubberband.set_ratio(this.proportionals[f] ? r : 0);
        this._rubberband.set_rectangle({ x: Math.round((W - w) / 2), y: Math.round((H - h) / 2), width: w, height: h });
        this._rubberband.set_visible(true);
        this._showQuality();
    },

    _showQuality: function() {
        if (this._active)
            this._controller.showCropQuality(this._rubberband.get_rectangle().width, this._printWidth());
    },

    // The print's width in cm: the format's longer side in album orientation, the shorter in portrait.
    _printWidth: function() {
        var a = this.widths[this._format], b = this.heights[this._format];
        return this._portrait ? Math.min(a, b) : Math.max(a, b);
    },

    _onApply: function() {
        if (!this._active) return;
        var r = this._rubberband.get_rectangle();
        this._hide();
        this._controller.setEffect(this, true, [Math.round(r.x) + '', Math.round(r.y) + '', Math.round(r.width) + '', Math.round(r.height) + '']);
    },

    _onCancel: function() {
        this.restore(false);
        this._controller.setEffect(this, false, []);
    },

    _hide: function() {
        this._active = false;
        this._rubberband.set_visible(false);
        this._controller.showCropQuality(null);
    },

    _mark: function() {
        var ids = this.buttonIds.concat([this._albumButtonId, this._portraitButtonId]);
        for (var i = 0; i < ids.length; i++) {
            var on = i < this.buttonIds.length ? i == this._format : (i == this.buttonIds.length) != this._portrait;
            PhotoEditor._mark($get(ids[i]), on);
        }
    },

    restore: function(enabled, values) {
        if (enabled) return;
        if (this._active) this._hide();
        this._format = -1;
        this._mark();
    }
});

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
