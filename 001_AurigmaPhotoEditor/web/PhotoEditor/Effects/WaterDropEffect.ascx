<%@ Control Language="C#" Inherits="Aurigma.PhotoEditor.Effects.WaterDropEffect" %>
