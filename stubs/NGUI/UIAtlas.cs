// Stand-in for NGUI's UIAtlas: the sprite sheet a UISprite names; loaded as a blank placeholder.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
