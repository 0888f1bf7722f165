Type.registerNamespace('PhotoEditor.Effects');

// Steps: 0 choose effect, 1 select face, 2 choose removal mode, 3 manual mode.
PhotoEditor._class('PhotoEditor.Effects.RedEyeEffect', Sys.Component,
    '_controllerId renderGroups _redEyeButtonId _clearButtonId _chooseEffectId _selectFaceId _chooseRemovalModeId _manualModeId _buttonNextId _buttonYesId _buttonNoId _buttonUndoId _buttonRedoId _buttonFinishId _manualWarning', {
    _init: function() {
        this._fragments = [];
        this._redo = [];
        this._base = 0;
        var b = [[this._redEyeButtonId, this._onStart], [this._buttonNextId, this._onNext], [this._buttonYesId, this._onYes],
            [this._buttonNoId, this._onNo], [this._buttonUndoId, this._onUndo], [this._buttonRedoId, this._onRedo],
            [this._buttonFinishId, this._onYes], [this._clearButtonId, this._onClear]];
        for (var i = 0; i < b.length; i++)
            $addHandler($get(b[i][0]), 'click', Function.createDelegate(this, b[i][1]));
        this._show(0);
    },

    _load: function() {
        this._controller = $find(this._controllerId);
        this._rubberband = this._controller.get_rectangleRubberband();
        this._controller.get_bitmapViewer().add_click(Function.createDelegate(this, this._onViewerClick));
    },

    _show: function(step) {
        var ids = [this._chooseEffectId, this._selectFaceId, this._chooseRemovalModeId, this._manualModeId];
        if (this._step == 1 && step != 1) this._rubberband.set_visible(false);
        this._step = step;
        for (var i = 0; i < 4; i++)
            $get(ids[i]).style.display = i == step ? '' : 'none';
    },

    _send: function() {
        var f = this._fragments;
        this._controller.setEffect(this, f.length > 0, f.length ? [f.join(';')] : []);
    },

    _onStart: function() {
        this._show(1);
        var c = this._controller;
        c.renderWith(this.renderGroups, this, Function.createDelegate(this, function() {
            if (this._step != 1) return;
            var v = c.get_bitmapViewer(), W = v.get_bitmapWidth(), H = v.get_bitmapHeight();
            this._rubberband.set_ratio(0);
            this._rubberband.set_rectangle({ x: Math.round(W / 4), y: Math.round(H / 4), width: Math.round(W / 2), height: Math.round(H / 2) });
            this._rubberband.set_visible(true);
        }));
    },

    _onNext: function() {
        var r = this._rubberband.get_rectangle();
        this._face = r;
        this._show(2);
        this._fragments.push('Auto|' + [r.x, r.y, r.width, r.height].join('|'));
        this._send();
    },

    _onYes: function() {
        this._show(0);
    },

    // Manual mode drops the automatic fix just made and adds the clicked eyes instead.
    _onNo: function() {
        this._fragments.pop();
        this._base = this._fragments.length;
        this._redo = [];
        this._show(3);
        this._send();
    },

    _onViewerClick: function(sender, args) {
        var r = this._face, x = Math.round(args.x), y = Math.round(args.y);
        if (this._step != 3) return;
        if (x < r.x || y < r.y || x > r.x + r.width || y > r.y + r.height) return alert(this._manualWarning);
        this._fragments.push('Manual|' + [r.x, r.y, r.width, r.height, x, y].join('|'));
        this._redo = [];
        this._send();
    },

    _onUndo: function() {
        if (this._fragments.length > this._base) {
            this._redo.push(this._fragments.pop());
            this._send();
        }
    },

    _onRedo: function() {
        if (this._redo.length) {
            this._fragments.push(this._redo.pop());
            this._send();
        }
    },

    _onClear: function() {
        this.restore(false);
        this._send();
    },

    restore: function(enabled, values) {
        this._fragments = enabled && values[0] ? values[0].split(';') : [];
        this._redo = [];
        this._show(0);
    }
});

if (typeof(Sys) !== 'undefined') Sys.Application.notifyScriptLoaded();
