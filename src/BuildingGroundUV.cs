using UnityEngine;

/// <summary>
/// Selects this ground tile's area of the texture once, at start.
/// </summary>
public class BuildingGroundUV : MonoBehaviour {
    public float posX;
    public float posY;
    void Start() {
        renderer.material.SetTextureOffset("_MainTex", new Vector2(posX, posY));
    }
  
    // Update is called once per frame
    void Update () {
      
    }
}
