/*
 * Unless this is a portal build, spawns the loading sprite prefab at start, placed at the anchor's
 * local origin.
 */
using UnityEngine;

public class SceneLoadCode : MonoBehaviour
{
    public GameObject PrefabSpriteLoad = null;

    public Transform TransformAnchor = null;

    void Start()
    {
        bool isPortal = Globals.IsPortalBuild();


        if (!isPortal)
        {
            GameObject go = (GameObject)Instantiate(PrefabSpriteLoad, Vector3.zero, Quaternion.identity);
            go.transform.parent = TransformAnchor;
            go.transform.localPosition = Vector3.zero;
        }
    }
}
