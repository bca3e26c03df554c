/*
 * Checks that mesh generation with GenerateNormals on fills the normals stream from face geometry,
 * even though every face is added with a zero normal. One test expects a lone triangle to get its
 * unit face normal. The other expects SmoothingAngle to decide whether two faces at a right angle
 * share an averaged normal where their positions coincide.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Core.Tests
{
    public class NormalTests
    {
        [Fact]
        public void MissingNormalsAreGeneratedAsUnitFaceNormals()
        {
            var context = TestMesh.Context(o => o.GenerateNormals = true);
            var group = TestMesh.Group(context);
            // The triangle lies in the z=0 plane, and its edges (2,0,0) and (0,3,0) cross to
            // (0,0,6), which normalizes to (0,0,1).
            TestMesh.AddFace(group, context, 0, 0, Vector3.zero, new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 3, 0));

            group.GenerateMesh(context);

            Assert.All(group.NormalsStream, normal => Assert.Equal(new Vector3(0, 0, 1), normal));
        }

        /// <summary>
        /// The two faces meet at 90 degrees, so an angle of 60 keeps them apart and 100 smooths
        /// them.
        /// </summary>
        [Theory]
        [InlineData(60f, false)]
        [InlineData(100f, true)]
        public void SmoothingAngleDecidesWhetherFacesMeetingAtAPositionAreSmoothed(float smoothingAngle, bool smoothed)
        {
            var context = TestMesh.Context(o =>
            {
                o.GenerateNormals = true;
                o.SmoothingAngle = smoothingAngle;
            });
            var group = TestMesh.Group(context);
            // A floor facing +z and a wall facing +x meet at a right angle along the y axis.
            TestMesh.AddFace(group, context, 0, 0, Vector3.zero, new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(-1, 0, 0));
            // This face is numbered from 3, so its first vertex lands at index 3 in the stream.
            // Its edges (0,1,0) and (0,0,1) cross to (1,0,0), while the floor's edges cross to
            // (0,0,1).
            TestMesh.AddFace(group, context, 0, 3, Vector3.zero, new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1));

            group.GenerateMesh(context);

            var normals = group.NormalsStream.ToArray();
            // When smoothed, the shared normal is the normalized sum (0,0,1)+(1,0,0), which is
            // about (0.707, 0, 0.707).
            var shared = smoothed ? new Vector3(1, 0, 1).normalized : new Vector3(0, 0, 1);
            Assert.Equal(shared, normals[0]);
            Assert.Equal(smoothed ? shared : new Vector3(1, 0, 0), normals[3]);
            // Index 2 holds (-1,0,0), which only the floor uses, so it keeps the floor normal in
            // both cases.
            Assert.Equal(new Vector3(0, 0, 1), normals[2]);
        }
    }
}
