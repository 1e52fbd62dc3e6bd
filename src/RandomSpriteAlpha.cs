/*
 * Sets the sprite's alpha to a value drawn from m_alphaRange. The range is read as 0–1 when
 * m_alphaNormalized is set and as 0–255 otherwise, so a draw of 51 becomes 51/255 = 0.2. Start
 * falls back to this object's own renderer.
 */
using UnityEngine;

public class RandomSpriteAlpha : MonoBehaviour
{
    const float NORMAL_BYTE = 1 / 255f;
    
    [SerializeField] private SpriteRenderer m_spriteRenderer;
    [SerializeField] private bool m_alphaNormalized;
    [SerializeField] private FloatRange m_alphaRange;
    
    protected void Start()
    {
        if (!m_spriteRenderer) m_spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Randomize()
    {
        if (!m_spriteRenderer) return;
        Color c = m_spriteRenderer.color;
        c.a = m_alphaNormalized ? m_alphaRange.Random() : m_alphaRange.Random() * NORMAL_BYTE;
        m_spriteRenderer.color = c;
    }
}
