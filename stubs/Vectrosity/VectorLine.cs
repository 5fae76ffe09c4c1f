// Stand-in for Vectrosity's line helpers: reads line points saved as bytes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum Visibility { Static }

    public static class VectorLine
    {
        /// The bytes are little-endian 32-bit floats, three to a point (x, y, z).
        public static List<Vector3> BytesToVector3List(byte[] bytes)
        {
            if (bytes.Length % 12 != 0) throw new ArgumentException("The length of the byte array must be a multiple of 12");
            var points = new List<Vector3>(bytes.Length / 12);
            for (int i = 0; i < bytes.Length; i += 12)
                points.Add(new Vector3(Float(bytes, i), Float(bytes, i + 4), Float(bytes, i + 8)));
            return points;
        }

        static float Float(byte[] b, int at) => BitConverter.Int32BitsToSingle(b[at] | b[at + 1] << 8 | b[at + 2] << 16 | b[at + 3] << 24);
    }
}
