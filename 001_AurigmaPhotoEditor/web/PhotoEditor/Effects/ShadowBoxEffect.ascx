<%@ Control Language="C#" Inherits="Aurigma.PhotoEditor.Effects.ShadowBoxEffect" %>
