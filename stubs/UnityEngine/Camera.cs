// Stand-in for the engine's Camera: nothing is rendered; scripts beside an enabled camera get
// OnPreRender each frame.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.LiveObjects())
                    if (go.activeInHierarchy && go.CompareTag("MainCamera") && go.GetComponent<Camera>() is Camera cam && cam.enabled) return cam;
                return null;
            }
        }
    }
}
