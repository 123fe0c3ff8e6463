// Part of the LeanTween stand-in: reaches UI members (CanvasGroup.alpha, Graphic.color, RectTransform.anchoredPosition3D) by name.
using System;
using System.Reflection;
using UnityEngine;

// The engine stand-in's UI family is filled separately; reaching these members by name keeps the tweens working whatever it declares.
internal static class UiMember
{
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static T Get<T>(object target, string name)
    {
        var p = target.GetType().GetProperty(name, Flags);
        if (p != null) return (T)p.GetValue(target);
        var f = target.GetType().GetField(name, Flags);
        if (f != null) return (T)f.GetValue(target);
        throw new MissingMemberException(target.GetType().Name, name);
    }

    public static void Set(object target, string name, object value)
    {
        var p = target.GetType().GetProperty(name, Flags);
        if (p != null) { p.SetValue(target, value); return; }
        var f = target.GetType().GetField(name, Flags);
        if (f != null) { f.SetValue(target, value); return; }
        throw new MissingMemberException(target.GetType().Name, name);
    }
}
