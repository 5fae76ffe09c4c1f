// Stand-in for the FPS framework's effects (assets): the objects an effect may spawn, each with a
// chance, a parameter mask and whether it sticks to what was hit; its sound settings; and the
// impact kinds that pick an effect per surface.
using System;
using System.Collections.Generic;
using UnityEngine;

public class vp_Effect : UnityEngine.Object
{
    [Serializable]
    public class SpawnedObject
    {
        public GameObject Prefab;
        public float Probability = 1f;
        public uint parameterMask;
        public bool attachToTarget;
    }

    [Serializable]
    public class ObjectSection { public List<SpawnedObject> m_Objects = new List<SpawnedObject>(); }

    [Serializable]
    public class SoundSection { public bool MaxOnePerFrame = true; }

    public ObjectSection Objects = new ObjectSection();
    public SoundSection Sound = new SoundSection();

    /// The sound chosen to play, the one played last, and the frame it was played in.
    protected AudioClip m_SoundToPlay, m_LastPlayedSound;
    protected int m_LastPlayFrame = -1;
}

public class vp_ImpactEvent : UnityEngine.Object { }
