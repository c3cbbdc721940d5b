/*
 * Scrolls the material's main texture horizontally at a constant speed every frame and resets the
 * offset to zero when disabled.
 */
using UnityEngine;

public class ScrollSprite : MonoBehaviour
{
    [SerializeField]
    private Material _material;

    [SerializeField]    
    private float _scrollSpeed;
    
    private float _currentOffset;

    void OnDisable()
    {
        SetOffset(Vector2.zero);
    }

    void Update()
    {
        // The offset keeps growing without wrapping; the texture's wrap mode decides how values
        // above 1 are drawn.
        _currentOffset += Time.deltaTime * _scrollSpeed;
        SetOffset(new Vector2(_currentOffset, 0));
    }

    private void SetOffset(Vector2 offset)
    {
        if (_material != null)
        {
            _material.SetTextureOffset("_MainTex", offset);
        }
    }
}
