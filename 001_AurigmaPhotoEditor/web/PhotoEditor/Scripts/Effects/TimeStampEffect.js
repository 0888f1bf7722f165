Type.registerNamespace('PhotoEditor.Effects');

PhotoEditor._class('PhotoEditor.Effects.TimeStampEffect', Sys.Component,
    '_controllerId _buttonId _captionId _yearId _monthId _dayId _colorId', {
    _init: function() {
        this._box = $get(this._buttonId);
        this._selects = [$get(this._yearId), $get(this._monthId), $get(this._dayId), $get(this._colorId)];
        var send = Function.createDelegate(this, this._send);
        $addHandler(this._box, 'click', send);
        var change = Function.createDelegate(this, function() { if (this._box.checked) this._send(); });
        for (var i = 0; i < 4; i++) $addHandler(this._selects[i], 'change', change);
        if ($get(this._captionId))
            $addHandler($get(this._captionId), 'click', Function.createDelegate(this, function() { this._box.checked = !this._box.checked; this._send(); }));
    },

    _load: function() {
        this._controller = $find(this._controllerId);
    },

    _send: function() {
        var v = [];
        for (var i = 0; i < 4; i++) v[i] = this._selects[i].value;
        this._controller.setEffect(this, this._box.checked, v);
    },

    restore: function(enabled, values) {
        this._box.checked = enabled;
        for (var i = 0; enabled && values.length == 4 && i < 4; i++) this._selects[i].value = values[i];
    }
});

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
