// Stand-in for the Unity engine (resources): written for this project, not Unity's code.
namespace UnityEngine
{
    public static partial class Resources
    {
        public static T Load<T>(string path) where T : Object => Engine.Resource(path) as T;
    }
}
