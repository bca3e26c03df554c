/*
 * Check the lip-sync mapper's contract through a subclass that maps two visemes, and check that
 * the animation clip mapper returns its input array unchanged.
 */
using System.Collections.Generic;
using TriLibCore;
using TriLibCore.General;
using TriLibCore.Interfaces;
using TriLibCore.Mappers;
using UnityEngine;
using Xunit;

namespace Core.Tests
{
    public class MapperTests
    {
        private class TwoVisemeMapper : LipSyncMapper
        {
            protected override int MapViseme(AssetLoaderContext assetLoaderContext, LipSyncViseme viseme, IGeometryGroup geometryGroup)
            {
                // PP maps to blend shape 2 and ou to 0; -1 marks a viseme with no blend shape.
                return viseme == LipSyncViseme.PP ? 2 : viseme == LipSyncViseme.ou ? 0 : -1;
            }
        }

        [Fact]
        public void LipSyncMapsTheVisemesASubclassNames()
        {
            var context = TestMesh.Context();
            var group = TestMesh.Group(context);
            group.BlendShapeKeys = new List<IBlendShapeKey>();

            Assert.True(new TwoVisemeMapper().Map(context, group, out var output));
            // One slot per viseme, 14 in all, with PP first and ou last; the base mapper maps none
            // and returns false with every slot at -1.
            Assert.Equal(new[] { 2, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, 0 }, output);
            Assert.False(new LipSyncMapper().Map(context, group, out output));
            Assert.All(output, index => Assert.Equal(-1, index));
            // With no blend shape list at all, Map returns false and gives no array.
            group.BlendShapeKeys = null;
            Assert.False(new TwoVisemeMapper().Map(context, group, out output));
            Assert.Null(output);
        }

        [Fact]
        public void AnimationClipsPassThrough()
        {
            var clips = new[] { new AnimationClip() };

            Assert.Same(clips, new AnimationClipMapper().MapArray(TestMesh.Context(), clips));
        }
    }
}
