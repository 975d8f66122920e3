using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Fades the alpha of every sprite, UI graphic and text mesh under an object.
/// </summary>
public static class MyDotweenAdd
{
    public static void FadeTo(GameObject go, float alpha, float duration, Ease ease = Ease.Linear)
    {
        foreach (KeyValuePair<System.Func<Color>, System.Action<Color>> colour in Colours(go))
        {
            Fade(colour, colour.Key().a, alpha, duration, ease);
        }
    }

    /// <summary>
    /// Starts each part at the given alpha and brings it back to its own.
    /// </summary>
    public static void FadeFrom(GameObject go, float alpha, float duration, Ease ease = Ease.Linear)
    {
        foreach (KeyValuePair<System.Func<Color>, System.Action<Color>> colour in Colours(go))
        {
            Fade(colour, alpha, colour.Key().a, duration, ease);
        }
    }

    private static void Fade(KeyValuePair<System.Func<Color>, System.Action<Color>> colour, float from, float to, float duration, Ease ease)
    {
        float alpha = from;
        System.Action<float> apply = a =>
        {
            alpha = a;
            Color c = colour.Key();
            c.a = a;
            colour.Value(c);
        };
        apply(from);
        DOTween.To(() => alpha, x => apply(x), to, duration).SetEase(ease);
    }

    private static IEnumerable<KeyValuePair<System.Func<Color>, System.Action<Color>>> Colours(GameObject go)
    {
        foreach (SpriteRenderer r in go.GetComponentsInChildren<SpriteRenderer>(true))
        {
            yield return new KeyValuePair<System.Func<Color>, System.Action<Color>>(() => r.color, c => r.color = c);
        }
        foreach (Graphic g in go.GetComponentsInChildren<Graphic>(true))
        {
            yield return new KeyValuePair<System.Func<Color>, System.Action<Color>>(() => g.color, c => g.color = c);
        }
        foreach (TextMesh t in go.GetComponentsInChildren<TextMesh>(true))
        {
            yield return new KeyValuePair<System.Func<Color>, System.Action<Color>>(() => t.color, c => t.color = c);
        }
    }
}
