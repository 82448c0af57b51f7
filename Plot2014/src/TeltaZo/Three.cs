using System;

namespace TeltaZo
{
    /// <summary>Three values of one type, e.g. the vertex indices of a triangle.</summary>
    [Serializable]
    public class Three<T>
    {
        public T v1, v2, v3;
    }

    /// <summary>Four values of one type, e.g. the vertex indices of a quad.</summary>
    [Serializable]
    public class Quad<T>
    {
        public T v1, v2, v3, v4;
    }

    /// <summary>Vertex indices of one triangle.</summary>
    [Serializable]
    public class ThreeInteger
    {
        public int i1, i2, i3;
    }
}
