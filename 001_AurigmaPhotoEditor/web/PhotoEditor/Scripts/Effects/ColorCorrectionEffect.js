Type.registerNamespace('PhotoEditor.Effects');

PhotoEditor.Effects.ColorCorrectionEffect = function() {
    PhotoEditor.Effects.ColorCorrectionEffect.initializeBase(this);
};

PhotoEditor.Effects.ColorCorrectionEffect.prototype = {
    initialize: function() {
        PhotoEditor.Effects.ColorCorrectionEffect.callBaseMethod(this, 'initialize');
        Sys.Application.add_load(Function.createDelegate(this, this._load));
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
};

(function(p, names) {
    for (var i = 0; i < names.length; i++) (function(n) {
        p['get_' + n] = function() { return this[n]; };
        p['set_' + n] = function(v) { this[n] = v; };
    })(names[i]);
})(PhotoEditor.Effects.ColorCorrectionEffect.prototype, ['_controllerId', '_brightnessTrackId', '_contrastTrackId',
    '_saturationTrackId', '_cancelButtonId']);

PhotoEditor.Effects.ColorCorrectionEffect.registerClass('PhotoEditor.Effects.ColorCorrectionEffect', Sys.Component);

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
