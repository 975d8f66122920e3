/*
 * Fades the alpha of a GameObject and everything under it. FadeTo and FadeFrom both call Fade,
 * which gathers the sprite renderers, UI graphics and text meshes underneath, inactive ones
 * included, and gives each to FadePart. FadePart starts one DOTween tween per part, reading and
 * writing its colour through GetColor and SetAlpha, which pick the cast by component type. Only
 * alpha changes; each part keeps its own RGB.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Fades the alpha of every sprite, UI graphic and text mesh under an object.
/// </summary>
public static class MyDotweenAdd
{
    public static void FadeTo(GameObject go, float alpha, float duration, Ease ease = Ease.Linear)
    {
        Fade(go, alpha, false, duration, ease);
    }

    /// <summary>
    /// Starts each part at the given alpha and brings it back to its own.
    /// </summary>
    public static void FadeFrom(GameObject go, float alpha, float duration, Ease ease = Ease.Linear)
    {
        Fade(go, alpha, true, duration, ease);
    }

    private static void Fade(GameObject go, float alpha, bool isFrom, float duration, Ease ease)
    {
        // The true argument includes inactive children, so parts that are hidden now are faded as
        // well.
        SpriteRenderer[] m_sprites = go.GetComponentsInChildren<SpriteRenderer>(true);
        for (int i = 0; i < m_sprites.Length; i++)
        {
            FadePart(m_sprites[i], alpha, isFrom, duration, ease);
        }
        Graphic[] m_graphics = go.GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < m_graphics.Length; i++)
        {
            FadePart(m_graphics[i], alpha, isFrom, duration, ease);
        }
        TextMesh[] m_texts = go.GetComponentsInChildren<TextMesh>(true);
        for (int i = 0; i < m_texts.Length; i++)
        {
            FadePart(m_texts[i], alpha, isFrom, duration, ease);
        }
    }

    /// <summary>
    /// The part jumps to its start alpha and tweens to the end one.
    /// </summary>
    private static void FadePart(Component m_part, float alpha, bool isFrom, float duration, Ease ease)
    {
        // Example: a sprite at alpha 0.8 with FadeFrom(go, 0, d) runs 0 to 0.8, and with
        // FadeTo(go, 0.2, d) runs 0.8 to 0.2.
        float m_alpha = isFrom ? alpha : GetColor(m_part).a;
        float m_end = isFrom ? GetColor(m_part).a : alpha;
        SetAlpha(m_part, m_alpha);
        // The getter reads the captured m_alpha, which the setter updates, so the tween tracks its
        // own value and does not read the component back.
        DOTween.To(() => m_alpha, x =>
        {
            m_alpha = x;
            SetAlpha(m_part, x);
        }, m_end, duration).SetEase(ease);
    }

    private static Color GetColor(Component m_part)
    {
        if (m_part is SpriteRenderer)
        {
            return ((SpriteRenderer)m_part).color;
        }
        if (m_part is Graphic)
        {
            return ((Graphic)m_part).color;
        }
        // Anything that is neither a SpriteRenderer nor a Graphic is cast to TextMesh, since Fade
        // passes only these three kinds.
        return ((TextMesh)m_part).color;
    }

    private static void SetAlpha(Component m_part, float alpha)
    {
        Color m_color = GetColor(m_part);
        m_color.a = alpha;
        if (m_part is SpriteRenderer)
        {
            ((SpriteRenderer)m_part).color = m_color;
        }
        else if (m_part is Graphic)
        {
            ((Graphic)m_part).color = m_color;
        }
        else
        {
            ((TextMesh)m_part).color = m_color;
        }
    }
}
