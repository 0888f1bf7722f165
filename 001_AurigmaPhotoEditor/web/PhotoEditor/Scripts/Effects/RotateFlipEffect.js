Type.registerNamespace('PhotoEditor.Effects');

PhotoEditor._class('PhotoEditor.Effects.RotateFlipEffect', Sys.Component,
    '_controllerId _rotateLeftButtonId _rotateLeftCaptionId _rotateRightButtonId _rotateRightCaptionId _flipVerticalButtonId _flipVerticalCaptionId _flipHorizontalButtonId _flipHorizontalCaptionId', {
    _init: function() {
        this._rotation = 0;
        this._flip = false;
        // Each button gives [rotation steps of 90 degrees clockwise, flip]; after a flip the
        // rotation runs the other way.
        var b = [['_rotateLeft', -1, 0], ['_rotateRight', 1, 0], ['_flipVertical', 2, 1], ['_flipHorizontal', 0, 1]];
        for (var i = 0; i < b.length; i++) {
            var h = Function.createCallback(Function.createDelegate(this, this._onClick), b[i]);
            var button = $get(this[b[i][0] + 'ButtonId']), caption = $get(this[b[i][0] + 'CaptionId']);
            if (button) $addHandler(button, 'click', h);
            if (caption) $addHandler(caption, 'click', h);
        }
    },

    _load: function() {
        this._controller = $find(this._controllerId);
    },

    _onClick: function(e, b) {
        this._rotation = (this._rotation + (this._flip ? -b[1] : b[1]) + 4) % 4;
        if (b[2]) this._flip = !this._flip;
        var name = 'Rotate' + ['None', '90', '180', '270'][this._rotation] + 'Flip' + (this._flip ? 'X' : 'None');
        this._controller.setEffect(this, name != 'RotateNoneFlipNone', [name]);
    },

    restore: function(enabled, values) {
        var m = enabled && values.length ? /^Rotate(\w+?)Flip(\w+)$/.exec(values[0]) : null;
        this._rotation = m ? Math.max(0, ['None', '90', '180', '270'].indexOf(m[1])) : 0;
        this._flip = !!m && m[2] == 'X';
    }
});

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
