// Stand-in for Unity's Volume, VolumeProfile and VolumeComponent (UnityEngine.Rendering): a post-process volume holding its profile and weight (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;
        public float weight = 1f;

        VolumeProfile m_InternalProfile;

        /// <summary>This volume's own profile; until one is set it is the shared one.</summary>
        public VolumeProfile profile
        {
            get { return m_InternalProfile ?? sharedProfile; }
            set { m_InternalProfile = value; }
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
                if (c is T t) { component = t; return true; }
            component = null;
            return false;
        }

        /// <summary>For the host: adds a new component of type T and returns it.</summary>
        public T Add<T>() where T : VolumeComponent
        {
            var c = ScriptableObject.CreateInstance<T>();
            components.Add(c);
            return c;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }
}
