Type.registerNamespace('PhotoEditor.Effects');

PhotoEditor._class('PhotoEditor.Effects.ColorCorrectionEffect', Sys.Component,
    '_controllerId _brightnessTrackId _contrastTrackId _saturationTrackId _cancelButtonId', {
    _init: function() {
        this._tracks = [$get(this._brightnessTrackId), $get(this._contrastTrackId), $get(this._saturationTrackId)];
        for (var i = 0; i < 3; i++)
            $addHandler(this._tracks[i], 'change', Function.createDelegate(this, this._onChange));
        $addHandler($get(this._cancelButtonId), 'click', Function.createDelegate(this, this._onCancel));
    },

    _load: function() {
        this._controller = $find(this._controllerId);
    },

    _onChange: function() {
        var v = [this._tracks[0].value, this._tracks[1].value, this._tracks[2].value];
        this._controller.setEffect(this, v.join() != '0,0,0', v);
    },

    _onCancel: function() {
        this.restore(false);
        this._controller.setEffect(this, false, ['0', '0', '0']);
    },

    restore: function(enabled, values) {
        for (var i = 0; i < 3; i++)
            this._tracks[i].value = enabled && values.length == 3 ? values[i] : 0;
    }
});

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
