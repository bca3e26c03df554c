/*
 * Lays out a fixed-size float record for each vertex of a geometry group, then builds and stores
 * vertices with that layout. BuildVertexAttributesDictionary walks the attributes in a fixed
 * order, gives each enabled one a starting float offset, and adds its width to a running total.
 * BuildFlexibleGeometryGroup uses that total to pick the GeometryGroup<FlexibleVertexDataN> whose
 * N equals it, and stores both the offsets and the count on the group.
 * BuildAndAddFlexibleVertexData later reads the count back from the group, builds a vertex of the
 * same N, calls every attribute setter with the group, and passes the vertex to
 * Geometry.AddVertex. The calls must run in that order, and the dictionary and count from the
 * first method must reach the second together, because the last method depends on the count stored
 * on the group.
 */
using System;
using System.Collections.Generic;
using TriLibCore.Interfaces;
using UnityEngine;
using UnityEngine.Rendering;

namespace TriLibCore.Geometries
{
    /// <summary>
    /// Represents some methods throughout the loaded Geometry data.
    /// </summary>
    public static class FlexibleVertexDataUtils
    {
        /// <summary>
        /// Builds a Dictionary and returns to be used with a Geometry Group.
        /// </summary>
        /// <param name="assetLoaderContext">The Asset Loader Context you are manipulating.</param>
        /// <param name="floatCount">The total float count of this group</param>
        /// <param name="hasPosition">If the Geometry Group has vertex positions.</param>
        /// <param name="hasNormal">If the Geometry Group has vertex normals.</param>
        /// <param name="hasTangent">If the Geometry Group has vertex tangents.</param>
        /// <param name="hasColor">If the Geometry Group has vertex colors.</param>
        /// <param name="hasUV0">If the Geometry Group has texture coordinates channel 0.</param>
        /// <param name="hasUV1">If the Geometry Group has texture coordinates channel 1.</param>
        /// <param name="hasUV2">If the Geometry Group has texture coordinates channel 2.</param>
        /// <param name="hasUV3">If the Geometry Group has texture coordinates channel 3.</param>
        /// <param name="hasBoneWeight">If the Geometry Group has vertex bone weights.</param>
        public static Dictionary<VertexAttribute, int> BuildVertexAttributesDictionary(AssetLoaderContext assetLoaderContext, out int floatCount, bool hasPosition, bool hasNormal = false, bool hasTangent = false, bool hasColor = false, bool hasUV0 = false, bool hasUV1 = false, bool hasUV2 = false, bool hasUV3 = false, bool hasBoneWeight = false)
        {
            // The count starts at zero and serves as the running offset. Each enabled attribute
            // records the current total as its start, and the total then grows by that attribute's
            // width in floats. Offsets are therefore packed with no gaps, in the order the blocks
            // below appear.
            floatCount = 0;
            // Each attribute key is written at most once, so there are no duplicate keys. An
            // attribute that is not enabled has no entry at all, rather than an entry holding some
            // placeholder offset.
            var dictionary = new Dictionary<VertexAttribute, int>();
            // When present, position always comes first and so always sits at offset 0. When
            // hasPosition is false, the first enabled attribute below takes offset 0 instead. For
            // example, a group with only UV0 puts TexCoord0 at 0 and ends with a count of 2.
            if (hasPosition)
            {
                dictionary[VertexAttribute.Position] = floatCount;
                floatCount += 3;
            }

            // A normal slot is reserved when the source has normals or when GenerateNormals is on,
            // so a source without normals still gets a three-float normal slot under that option.
            // Because || stops at its first true operand, assetLoaderContext and its Options are
            // read here only when hasNormal is false; the tangent test below follows the same
            // rule.
            if (hasNormal || assetLoaderContext.Options.GenerateNormals)
            {
                dictionary[VertexAttribute.Normal] = floatCount;
                // Example: with position and normal, Normal gets offset 3 and the total is 6 at
                // this point.
                floatCount += 3;
            }

            // Tangent follows the same rule as normal, driven by GenerateTangents. Its width of
            // four floats matches the Vector4 the add method takes for tangents.
            if (hasTangent || assetLoaderContext.Options.GenerateTangents)
            {
                dictionary[VertexAttribute.Tangent] = floatCount;
                // After position, normal and tangent, the total is 10, so the next enabled
                // attribute starts at 10.
                floatCount += 4;
            }

            // Color takes four floats, matching the four channels of the Color value the add
            // method takes. Unlike normal and tangent, no load option can add this slot on its
            // own.
            if (hasColor)
            {
                dictionary[VertexAttribute.Color] = floatCount;
                floatCount += 4;
            }

            // Each of the four texture channels takes two floats, matching the Vector2 parameters
            // uv0 to uv3. Enabled channels are packed without gaps even when a lower channel is
            // off. With position and only UV1 enabled, TexCoord1 sits at offset 3 and the count is
            // 5.
            if (hasUV0)
            {
                dictionary[VertexAttribute.TexCoord0] = floatCount;
                floatCount += 2;
            }

            if (hasUV1)
            {
                dictionary[VertexAttribute.TexCoord1] = floatCount;
                floatCount += 2;
            }

            if (hasUV2)
            {
                dictionary[VertexAttribute.TexCoord2] = floatCount;
                floatCount += 2;
            }

            // With position, normal, tangent, color and all four channels on, the channels sit at
            // 14, 16, 18 and 20, and the total reaches 22.
            if (hasUV3)
            {
                dictionary[VertexAttribute.TexCoord3] = floatCount;
                floatCount += 2;
            }

            // One flag adds two attributes and eight floats: BlendWeight first, then BlendIndices
            // four floats later. The two are always added together, so when one has an entry, the
            // other has an entry exactly four floats away.
            if (hasBoneWeight)
            {
                dictionary[VertexAttribute.BlendWeight] = floatCount;
                floatCount += 4;
                // With every earlier attribute enabled, BlendWeight is at 22, BlendIndices at 26,
                // and the final total is 30. That is the largest count any combination of flags
                // and options can produce.
                dictionary[VertexAttribute.BlendIndices] = floatCount;
                floatCount += 4;
            }

            // The dictionary is the return value and the total goes out through floatCount, so
            // callers must keep the two together and pass both to BuildFlexibleGeometryGroup. If
            // every flag is false and neither generate option is set, the result is an empty
            // dictionary with a count of 0.
            return dictionary;
        }

        /// <summary>
        /// Builds a Flexible Geometry Group and gets the required FlexibleVertexData type to use in the operations. You can use that to avoid operations per vertex attribute like if (hasPosition) etc.
        /// </summary>
        /// <param name="vertexAttributes">The vertex attributes to use in the Geometry Group, this can be built with the BuildVertexAttributesDictionary method).</param>
        /// <param name="floatCount">The value generated in the BuildVertexAttributesDictionary method.</param>
        /// <returns>The built Flexible Geometry Group.</returns>
        public static IGeometryGroup BuildFlexibleGeometryGroup(Dictionary<VertexAttribute, int> vertexAttributes, int floatCount)
        {
            // The count alone picks the vertex type. The dictionary is passed through as given and
            // is not compared with the count. Each case builds GeometryGroup<FlexibleVertexDataN>
            // with N equal to the count, then records the offsets and the count on the group
            // before returning it.
            switch (floatCount)
            {
                // Every case repeats the same four steps: create the group, set the offsets, set
                // the count, and return. Only the type argument changes. A new size needs a case
                // here and a matching case in BuildAndAddFlexibleVertexData.
                case 1:
                    var geometryGroup1 = new GeometryGroup<FlexibleVertexData1>();
                    // The add method passes this group to every attribute setter, so the offsets
                    // and count stored here are already in place before any vertex is built.
                    geometryGroup1.SetVertexAttributes(vertexAttributes);
                    // BuildAndAddFlexibleVertexData switches on this stored count, so it must
                    // equal the N of the type chosen in this case. Every case stores the same
                    // floatCount it matched.
                    geometryGroup1.SetFloatAttributesCount(floatCount);
                    return geometryGroup1;
                // Example: a group with hasPosition false and a single texture channel lays out
                // two floats per vertex.
                case 2:
                    var geometryGroup2 = new GeometryGroup<FlexibleVertexData2>();
                    geometryGroup2.SetVertexAttributes(vertexAttributes);
                    geometryGroup2.SetFloatAttributesCount(floatCount);
                    return geometryGroup2;
                // Example: position alone gives a count of 3, with Position at offset 0.
                case 3:
                    var geometryGroup3 = new GeometryGroup<FlexibleVertexData3>();
                    geometryGroup3.SetVertexAttributes(vertexAttributes);
                    geometryGroup3.SetFloatAttributesCount(floatCount);
                    return geometryGroup3;
                // Example: color alone, or tangent alone with hasPosition false, gives 4.
                case 4:
                    var geometryGroup4 = new GeometryGroup<FlexibleVertexData4>();
                    geometryGroup4.SetVertexAttributes(vertexAttributes);
                    geometryGroup4.SetFloatAttributesCount(floatCount);
                    return geometryGroup4;
                // Example: position plus UV0 gives 3 + 2 = 5, with TexCoord0 at offset 3.
                case 5:
                    var geometryGroup5 = new GeometryGroup<FlexibleVertexData5>();
                    geometryGroup5.SetVertexAttributes(vertexAttributes);
                    geometryGroup5.SetFloatAttributesCount(floatCount);
                    return geometryGroup5;
                // Example: position and normal give 6. The same count results when hasNormal is
                // false but GenerateNormals is on.
                case 6:
                    var geometryGroup6 = new GeometryGroup<FlexibleVertexData6>();
                    geometryGroup6.SetVertexAttributes(vertexAttributes);
                    geometryGroup6.SetFloatAttributesCount(floatCount);
                    return geometryGroup6;
                // Example: position and color give 3 + 4 = 7, with Color at offset 3.
                case 7:
                    var geometryGroup7 = new GeometryGroup<FlexibleVertexData7>();
                    geometryGroup7.SetVertexAttributes(vertexAttributes);
                    geometryGroup7.SetFloatAttributesCount(floatCount);
                    return geometryGroup7;
                // Example: position, normal and UV0 give 8, with offsets 0, 3 and 6.
                case 8:
                    var geometryGroup8 = new GeometryGroup<FlexibleVertexData8>();
                    geometryGroup8.SetVertexAttributes(vertexAttributes);
                    geometryGroup8.SetFloatAttributesCount(floatCount);
                    return geometryGroup8;
                // Example: position, color and UV0 give 3 + 4 + 2 = 9, with TexCoord0 at 7.
                case 9:
                    var geometryGroup9 = new GeometryGroup<FlexibleVertexData9>();
                    geometryGroup9.SetVertexAttributes(vertexAttributes);
                    geometryGroup9.SetFloatAttributesCount(floatCount);
                    return geometryGroup9;
                // Example: position, normal and tangent give 10, with Tangent at 6.
                case 10:
                    var geometryGroup10 = new GeometryGroup<FlexibleVertexData10>();
                    geometryGroup10.SetVertexAttributes(vertexAttributes);
                    geometryGroup10.SetFloatAttributesCount(floatCount);
                    return geometryGroup10;
                // Example: position, tangent and color give 3 + 4 + 4 = 11, with Color at 7.
                case 11:
                    var geometryGroup11 = new GeometryGroup<FlexibleVertexData11>();
                    geometryGroup11.SetVertexAttributes(vertexAttributes);
                    geometryGroup11.SetFloatAttributesCount(floatCount);
                    return geometryGroup11;
                // Example: position, normal, tangent and UV0 give 12, with TexCoord0 at 10.
                case 12:
                    var geometryGroup12 = new GeometryGroup<FlexibleVertexData12>();
                    geometryGroup12.SetVertexAttributes(vertexAttributes);
                    geometryGroup12.SetFloatAttributesCount(floatCount);
                    return geometryGroup12;
                // Example: position, tangent, color and UV0 give 13. An odd count means exactly
                // one of position and normal is present, since every other width is even.
                case 13:
                    var geometryGroup13 = new GeometryGroup<FlexibleVertexData13>();
                    geometryGroup13.SetVertexAttributes(vertexAttributes);
                    geometryGroup13.SetFloatAttributesCount(floatCount);
                    return geometryGroup13;
                // Example: position, normal, tangent and color give 14, with Color at 10.
                case 14:
                    var geometryGroup14 = new GeometryGroup<FlexibleVertexData14>();
                    geometryGroup14.SetVertexAttributes(vertexAttributes);
                    geometryGroup14.SetFloatAttributesCount(floatCount);
                    return geometryGroup14;
                // Example: position, tangent and bone weights give 3 + 4 + 8 = 15, with
                // BlendWeight at 7 and BlendIndices at 11.
                case 15:
                    var geometryGroup15 = new GeometryGroup<FlexibleVertexData15>();
                    geometryGroup15.SetVertexAttributes(vertexAttributes);
                    geometryGroup15.SetFloatAttributesCount(floatCount);
                    return geometryGroup15;
                // Example: position, normal, tangent, color and UV0 give 16, with TexCoord0 at 14.
                case 16:
                    var geometryGroup16 = new GeometryGroup<FlexibleVertexData16>();
                    geometryGroup16.SetVertexAttributes(vertexAttributes);
                    geometryGroup16.SetFloatAttributesCount(floatCount);
                    return geometryGroup16;
                // Example: position, color, UV0 and bone weights give 3 + 4 + 2 + 8 = 17, with
                // BlendWeight at 9.
                case 17:
                    var geometryGroup17 = new GeometryGroup<FlexibleVertexData17>();
                    geometryGroup17.SetVertexAttributes(vertexAttributes);
                    geometryGroup17.SetFloatAttributesCount(floatCount);
                    return geometryGroup17;
                // Example: position, normal, tangent and bone weights give 18, with BlendWeight at
                // 10 and BlendIndices at 14.
                case 18:
                    var geometryGroup18 = new GeometryGroup<FlexibleVertexData18>();
                    geometryGroup18.SetVertexAttributes(vertexAttributes);
                    geometryGroup18.SetFloatAttributesCount(floatCount);
                    return geometryGroup18;
                // Example: position, tangent, color and bone weights give 19, with BlendWeight at
                // 11.
                case 19:
                    var geometryGroup19 = new GeometryGroup<FlexibleVertexData19>();
                    geometryGroup19.SetVertexAttributes(vertexAttributes);
                    geometryGroup19.SetFloatAttributesCount(floatCount);
                    return geometryGroup19;
                // Example: position, normal, tangent, color and UV0 to UV2 give 20, with TexCoord2
                // at 18.
                case 20:
                    var geometryGroup20 = new GeometryGroup<FlexibleVertexData20>();
                    geometryGroup20.SetVertexAttributes(vertexAttributes);
                    geometryGroup20.SetFloatAttributesCount(floatCount);
                    return geometryGroup20;
                // Example: position, tangent, color, UV0 and bone weights give 3 + 4 + 4 + 2 + 8 =
                // 21.
                case 21:
                    var geometryGroup21 = new GeometryGroup<FlexibleVertexData21>();
                    geometryGroup21.SetVertexAttributes(vertexAttributes);
                    geometryGroup21.SetFloatAttributesCount(floatCount);
                    return geometryGroup21;
                // Example: position, normal, tangent, color and bone weights give 22, with
                // BlendWeight at 14 and BlendIndices at 18.
                case 22:
                    var geometryGroup22 = new GeometryGroup<FlexibleVertexData22>();
                    geometryGroup22.SetVertexAttributes(vertexAttributes);
                    geometryGroup22.SetFloatAttributesCount(floatCount);
                    return geometryGroup22;
                // Example: position, tangent, color, UV0, UV1 and bone weights give 23.
                case 23:
                    var geometryGroup23 = new GeometryGroup<FlexibleVertexData23>();
                    geometryGroup23.SetVertexAttributes(vertexAttributes);
                    geometryGroup23.SetFloatAttributesCount(floatCount);
                    return geometryGroup23;
                // Example: position, normal, tangent, color, UV0 and bone weights give 24, with
                // BlendWeight at 16.
                case 24:
                    var geometryGroup24 = new GeometryGroup<FlexibleVertexData24>();
                    geometryGroup24.SetVertexAttributes(vertexAttributes);
                    geometryGroup24.SetFloatAttributesCount(floatCount);
                    return geometryGroup24;
                // Example: position, tangent, color, UV0 to UV2 and bone weights give 25.
                case 25:
                    var geometryGroup25 = new GeometryGroup<FlexibleVertexData25>();
                    geometryGroup25.SetVertexAttributes(vertexAttributes);
                    geometryGroup25.SetFloatAttributesCount(floatCount);
                    return geometryGroup25;
                // Example: position, normal, tangent, color, UV0, UV1 and bone weights give 26,
                // with BlendIndices at 22.
                case 26:
                    var geometryGroup26 = new GeometryGroup<FlexibleVertexData26>();
                    geometryGroup26.SetVertexAttributes(vertexAttributes);
                    geometryGroup26.SetFloatAttributesCount(floatCount);
                    return geometryGroup26;
                // Example: position, tangent, color, all four texture channels and bone weights
                // give 3 + 4 + 4 + 8 + 8 = 27.
                case 27:
                    var geometryGroup27 = new GeometryGroup<FlexibleVertexData27>();
                    geometryGroup27.SetVertexAttributes(vertexAttributes);
                    geometryGroup27.SetFloatAttributesCount(floatCount);
                    return geometryGroup27;
                // Example: everything except UV3 gives 28, with offsets 0, 3, 6, 10, 14, 16, 18
                // and then BlendWeight at 20 and BlendIndices at 24.
                case 28:
                    var geometryGroup28 = new GeometryGroup<FlexibleVertexData28>();
                    geometryGroup28.SetVertexAttributes(vertexAttributes);
                    geometryGroup28.SetFloatAttributesCount(floatCount);
                    return geometryGroup28;
                case 29:
                    var geometryGroup29 = new GeometryGroup<FlexibleVertexData29>();
                    geometryGroup29.SetVertexAttributes(vertexAttributes);
                    geometryGroup29.SetFloatAttributesCount(floatCount);
                    return geometryGroup29;
                // The offsets for this layout run 0, 3, 6, 10, 14, 16, 18, 20, 22 and 26, in the
                // same order as the flags of BuildVertexAttributesDictionary.
                case 30:
                    var geometryGroup30 = new GeometryGroup<FlexibleVertexData30>();
                    geometryGroup30.SetVertexAttributes(vertexAttributes);
                    geometryGroup30.SetFloatAttributesCount(floatCount);
                    return geometryGroup30;
            }
            // Only counts 1 to 30 reach a return, 30 being every attribute enabled. A count of 0,
            // a negative count or any count above 30 ends here.
            throw new Exception("Float count is too high to build a suitable Flexible Geometry Group");
        }

        /// <summary>
        /// Builds and adds a Flexible Vertex Data to the Geometry.
        /// </summary>
        /// <param name="geometryGroup">The Flexible Geometry Group used to build and add the Flexible Vertex Data.</param>
        /// <param name="assetLoaderContext">The Asset Loader Context you are manipulating.</param>
        /// <param name="vertexIndex">The vertex index.</param>
        /// <param name="geometry">The Geometry this Flexible Geometry Group belongs to.</param>
        /// <param name="position">The vertex position.</param>
        /// <param name="normal">The vertex normal.</param>
        /// <param name="tangent">The vertex tangent.</param>
        /// <param name="color">The vertex color.</param>
        /// <param name="uv0">The vertex texture coordinate on channel 0.</param>
        /// <param name="uv1">The vertex texture coordinate on channel 1.</param>
        /// <param name="uv2">The vertex texture coordinate on channel 2.</param>
        /// <param name="uv3">The vertex texture coordinate on channel 3.</param>
        /// <param name="boneWeight">The vertex bone weight.</param>
        public static void BuildAndAddFlexibleVertexData(IGeometryGroup geometryGroup, AssetLoaderContext assetLoaderContext, int vertexIndex, Geometry geometry, Vector3 position = new Vector3(), Vector3 normal = new Vector3(), Vector4 tangent = new Vector4(), Color color = new Color(), Vector2 uv0 = new Vector2(), Vector2 uv1 = new Vector2(), Vector2 uv2 = new Vector2(), Vector2 uv3 = new Vector2(), BoneWeight boneWeight = new BoneWeight())
        {
            // The count is read back from the group, not recomputed, so the vertex size follows
            // whatever count was stored there. The group is then handed to each setter along with
            // the value to store.
            var floatAttributesCount = geometryGroup.GetFloatAttributesCount();
            // This switch must use the same count the group was built with, so that the vertex
            // type created here matches the T of GeometryGroup<T>. A count outside 1 to 30 matches
            // no case: nothing is added and nothing is thrown, so the call returns as if it had
            // succeeded.
            switch (floatAttributesCount)
            {
                // Each case runs the same sequence: create an empty vertex of size N, call all
                // nine setters, then pass the vertex to geometry.AddVertex with the context and
                // index. Arguments left out by the caller arrive as zero-valued defaults such as
                // new Vector3() and new Color().
                case 1:
                    var flexibleVertexData1 = new FlexibleVertexData1();
                    flexibleVertexData1.SetPosition(position, geometryGroup);
                    flexibleVertexData1.SetNormal(normal, geometryGroup);
                    flexibleVertexData1.SetTangent(tangent, geometryGroup);
                    flexibleVertexData1.SetColor(color, geometryGroup);
                    // The UV parameters are numbered from 0 and the setters from 1: uv0 goes to
                    // SetUV1, uv1 to SetUV2, uv2 to SetUV3 and uv3 to SetUV4. Keep this shift when
                    // editing any case.
                    flexibleVertexData1.SetUV1(uv0, geometryGroup);
                    flexibleVertexData1.SetUV2(uv1, geometryGroup);
                    flexibleVertexData1.SetUV3(uv2, geometryGroup);
                    flexibleVertexData1.SetUV4(uv3, geometryGroup);
                    // Bone weight is the last value set. In the layout, the single bone-weight
                    // flag reserves both BlendWeight and BlendIndices, eight floats in all.
                    flexibleVertexData1.SetBoneWeight(boneWeight, geometryGroup);
                    // AddVertex runs only after every setter has run, so the vertex it receives
                    // already holds all nine values. vertexIndex is passed through unchanged and
                    // is not checked here.
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData1);
                    break;
                // The setter calls do not depend on the layout. Even a two-float group built from
                // a single texture channel still receives position, normal, tangent, color and
                // bone-weight calls with whatever values were passed.
                case 2:
                    var flexibleVertexData2 = new FlexibleVertexData2();
                    flexibleVertexData2.SetPosition(position, geometryGroup);
                    flexibleVertexData2.SetNormal(normal, geometryGroup);
                    flexibleVertexData2.SetTangent(tangent, geometryGroup);
                    flexibleVertexData2.SetColor(color, geometryGroup);
                    flexibleVertexData2.SetUV1(uv0, geometryGroup);
                    flexibleVertexData2.SetUV2(uv1, geometryGroup);
                    flexibleVertexData2.SetUV3(uv2, geometryGroup);
                    flexibleVertexData2.SetUV4(uv3, geometryGroup);
                    flexibleVertexData2.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData2);
                    break;
                // For a position-only group with a count of 3, only the position argument matches
                // an entry in the layout; the other eight values still go to their setters.
                case 3:
                    var flexibleVertexData3 = new FlexibleVertexData3();
                    flexibleVertexData3.SetPosition(position, geometryGroup);
                    flexibleVertexData3.SetNormal(normal, geometryGroup);
                    flexibleVertexData3.SetTangent(tangent, geometryGroup);
                    flexibleVertexData3.SetColor(color, geometryGroup);
                    flexibleVertexData3.SetUV1(uv0, geometryGroup);
                    flexibleVertexData3.SetUV2(uv1, geometryGroup);
                    flexibleVertexData3.SetUV3(uv2, geometryGroup);
                    flexibleVertexData3.SetUV4(uv3, geometryGroup);
                    flexibleVertexData3.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData3);
                    break;
                // Defaults are all zeros. A default Color is (0, 0, 0, 0), so a caller that omits
                // color passes fully transparent black, not white.
                case 4:
                    var flexibleVertexData4 = new FlexibleVertexData4();
                    flexibleVertexData4.SetPosition(position, geometryGroup);
                    flexibleVertexData4.SetNormal(normal, geometryGroup);
                    flexibleVertexData4.SetTangent(tangent, geometryGroup);
                    flexibleVertexData4.SetColor(color, geometryGroup);
                    flexibleVertexData4.SetUV1(uv0, geometryGroup);
                    flexibleVertexData4.SetUV2(uv1, geometryGroup);
                    flexibleVertexData4.SetUV3(uv2, geometryGroup);
                    flexibleVertexData4.SetUV4(uv3, geometryGroup);
                    flexibleVertexData4.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData4);
                    break;
                case 5:
                    var flexibleVertexData5 = new FlexibleVertexData5();
                    flexibleVertexData5.SetPosition(position, geometryGroup);
                    flexibleVertexData5.SetNormal(normal, geometryGroup);
                    flexibleVertexData5.SetTangent(tangent, geometryGroup);
                    flexibleVertexData5.SetColor(color, geometryGroup);
                    flexibleVertexData5.SetUV1(uv0, geometryGroup);
                    flexibleVertexData5.SetUV2(uv1, geometryGroup);
                    flexibleVertexData5.SetUV3(uv2, geometryGroup);
                    flexibleVertexData5.SetUV4(uv3, geometryGroup);
                    flexibleVertexData5.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData5);
                    break;
                // A count of 6 can come from a source without normals when GenerateNormals is on.
                // The normal argument may then be left at its zero default and is passed to
                // SetNormal like any other value.
                case 6:
                    var flexibleVertexData6 = new FlexibleVertexData6();
                    flexibleVertexData6.SetPosition(position, geometryGroup);
                    flexibleVertexData6.SetNormal(normal, geometryGroup);
                    flexibleVertexData6.SetTangent(tangent, geometryGroup);
                    flexibleVertexData6.SetColor(color, geometryGroup);
                    flexibleVertexData6.SetUV1(uv0, geometryGroup);
                    flexibleVertexData6.SetUV2(uv1, geometryGroup);
                    flexibleVertexData6.SetUV3(uv2, geometryGroup);
                    flexibleVertexData6.SetUV4(uv3, geometryGroup);
                    flexibleVertexData6.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData6);
                    break;
                case 7:
                    var flexibleVertexData7 = new FlexibleVertexData7();
                    flexibleVertexData7.SetPosition(position, geometryGroup);
                    flexibleVertexData7.SetNormal(normal, geometryGroup);
                    flexibleVertexData7.SetTangent(tangent, geometryGroup);
                    flexibleVertexData7.SetColor(color, geometryGroup);
                    flexibleVertexData7.SetUV1(uv0, geometryGroup);
                    flexibleVertexData7.SetUV2(uv1, geometryGroup);
                    flexibleVertexData7.SetUV3(uv2, geometryGroup);
                    flexibleVertexData7.SetUV4(uv3, geometryGroup);
                    flexibleVertexData7.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData7);
                    break;
                case 8:
                    var flexibleVertexData8 = new FlexibleVertexData8();
                    flexibleVertexData8.SetPosition(position, geometryGroup);
                    flexibleVertexData8.SetNormal(normal, geometryGroup);
                    flexibleVertexData8.SetTangent(tangent, geometryGroup);
                    flexibleVertexData8.SetColor(color, geometryGroup);
                    flexibleVertexData8.SetUV1(uv0, geometryGroup);
                    flexibleVertexData8.SetUV2(uv1, geometryGroup);
                    flexibleVertexData8.SetUV3(uv2, geometryGroup);
                    flexibleVertexData8.SetUV4(uv3, geometryGroup);
                    flexibleVertexData8.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData8);
                    break;
                case 9:
                    var flexibleVertexData9 = new FlexibleVertexData9();
                    flexibleVertexData9.SetPosition(position, geometryGroup);
                    flexibleVertexData9.SetNormal(normal, geometryGroup);
                    flexibleVertexData9.SetTangent(tangent, geometryGroup);
                    flexibleVertexData9.SetColor(color, geometryGroup);
                    flexibleVertexData9.SetUV1(uv0, geometryGroup);
                    flexibleVertexData9.SetUV2(uv1, geometryGroup);
                    flexibleVertexData9.SetUV3(uv2, geometryGroup);
                    flexibleVertexData9.SetUV4(uv3, geometryGroup);
                    flexibleVertexData9.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData9);
                    break;
                // Tangent is a Vector4 of four floats, the width its slot got in the layout.
                // Position and normal are Vector3 values for three-float slots.
                case 10:
                    var flexibleVertexData10 = new FlexibleVertexData10();
                    flexibleVertexData10.SetPosition(position, geometryGroup);
                    flexibleVertexData10.SetNormal(normal, geometryGroup);
                    flexibleVertexData10.SetTangent(tangent, geometryGroup);
                    flexibleVertexData10.SetColor(color, geometryGroup);
                    flexibleVertexData10.SetUV1(uv0, geometryGroup);
                    flexibleVertexData10.SetUV2(uv1, geometryGroup);
                    flexibleVertexData10.SetUV3(uv2, geometryGroup);
                    flexibleVertexData10.SetUV4(uv3, geometryGroup);
                    flexibleVertexData10.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData10);
                    break;
                case 11:
                    var flexibleVertexData11 = new FlexibleVertexData11();
                    flexibleVertexData11.SetPosition(position, geometryGroup);
                    flexibleVertexData11.SetNormal(normal, geometryGroup);
                    flexibleVertexData11.SetTangent(tangent, geometryGroup);
                    flexibleVertexData11.SetColor(color, geometryGroup);
                    flexibleVertexData11.SetUV1(uv0, geometryGroup);
                    flexibleVertexData11.SetUV2(uv1, geometryGroup);
                    flexibleVertexData11.SetUV3(uv2, geometryGroup);
                    flexibleVertexData11.SetUV4(uv3, geometryGroup);
                    flexibleVertexData11.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData11);
                    break;
                case 12:
                    var flexibleVertexData12 = new FlexibleVertexData12();
                    flexibleVertexData12.SetPosition(position, geometryGroup);
                    flexibleVertexData12.SetNormal(normal, geometryGroup);
                    flexibleVertexData12.SetTangent(tangent, geometryGroup);
                    flexibleVertexData12.SetColor(color, geometryGroup);
                    flexibleVertexData12.SetUV1(uv0, geometryGroup);
                    flexibleVertexData12.SetUV2(uv1, geometryGroup);
                    flexibleVertexData12.SetUV3(uv2, geometryGroup);
                    flexibleVertexData12.SetUV4(uv3, geometryGroup);
                    flexibleVertexData12.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData12);
                    break;
                case 13:
                    var flexibleVertexData13 = new FlexibleVertexData13();
                    flexibleVertexData13.SetPosition(position, geometryGroup);
                    flexibleVertexData13.SetNormal(normal, geometryGroup);
                    flexibleVertexData13.SetTangent(tangent, geometryGroup);
                    flexibleVertexData13.SetColor(color, geometryGroup);
                    flexibleVertexData13.SetUV1(uv0, geometryGroup);
                    flexibleVertexData13.SetUV2(uv1, geometryGroup);
                    flexibleVertexData13.SetUV3(uv2, geometryGroup);
                    flexibleVertexData13.SetUV4(uv3, geometryGroup);
                    flexibleVertexData13.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData13);
                    break;
                case 14:
                    var flexibleVertexData14 = new FlexibleVertexData14();
                    flexibleVertexData14.SetPosition(position, geometryGroup);
                    flexibleVertexData14.SetNormal(normal, geometryGroup);
                    flexibleVertexData14.SetTangent(tangent, geometryGroup);
                    flexibleVertexData14.SetColor(color, geometryGroup);
                    flexibleVertexData14.SetUV1(uv0, geometryGroup);
                    flexibleVertexData14.SetUV2(uv1, geometryGroup);
                    flexibleVertexData14.SetUV3(uv2, geometryGroup);
                    flexibleVertexData14.SetUV4(uv3, geometryGroup);
                    flexibleVertexData14.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData14);
                    break;
                case 15:
                    var flexibleVertexData15 = new FlexibleVertexData15();
                    flexibleVertexData15.SetPosition(position, geometryGroup);
                    flexibleVertexData15.SetNormal(normal, geometryGroup);
                    flexibleVertexData15.SetTangent(tangent, geometryGroup);
                    flexibleVertexData15.SetColor(color, geometryGroup);
                    flexibleVertexData15.SetUV1(uv0, geometryGroup);
                    flexibleVertexData15.SetUV2(uv1, geometryGroup);
                    flexibleVertexData15.SetUV3(uv2, geometryGroup);
                    flexibleVertexData15.SetUV4(uv3, geometryGroup);
                    flexibleVertexData15.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData15);
                    break;
                // In a 16-float group laid out from position, normal, tangent, color and UV0, the
                // uv0 argument is the one given to SetUV1, and TexCoord0 has offset 14 in that
                // layout.
                case 16:
                    var flexibleVertexData16 = new FlexibleVertexData16();
                    flexibleVertexData16.SetPosition(position, geometryGroup);
                    flexibleVertexData16.SetNormal(normal, geometryGroup);
                    flexibleVertexData16.SetTangent(tangent, geometryGroup);
                    flexibleVertexData16.SetColor(color, geometryGroup);
                    flexibleVertexData16.SetUV1(uv0, geometryGroup);
                    flexibleVertexData16.SetUV2(uv1, geometryGroup);
                    flexibleVertexData16.SetUV3(uv2, geometryGroup);
                    flexibleVertexData16.SetUV4(uv3, geometryGroup);
                    flexibleVertexData16.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData16);
                    break;
                case 17:
                    var flexibleVertexData17 = new FlexibleVertexData17();
                    flexibleVertexData17.SetPosition(position, geometryGroup);
                    flexibleVertexData17.SetNormal(normal, geometryGroup);
                    flexibleVertexData17.SetTangent(tangent, geometryGroup);
                    flexibleVertexData17.SetColor(color, geometryGroup);
                    flexibleVertexData17.SetUV1(uv0, geometryGroup);
                    flexibleVertexData17.SetUV2(uv1, geometryGroup);
                    flexibleVertexData17.SetUV3(uv2, geometryGroup);
                    flexibleVertexData17.SetUV4(uv3, geometryGroup);
                    flexibleVertexData17.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData17);
                    break;
                case 18:
                    var flexibleVertexData18 = new FlexibleVertexData18();
                    flexibleVertexData18.SetPosition(position, geometryGroup);
                    flexibleVertexData18.SetNormal(normal, geometryGroup);
                    flexibleVertexData18.SetTangent(tangent, geometryGroup);
                    flexibleVertexData18.SetColor(color, geometryGroup);
                    flexibleVertexData18.SetUV1(uv0, geometryGroup);
                    flexibleVertexData18.SetUV2(uv1, geometryGroup);
                    flexibleVertexData18.SetUV3(uv2, geometryGroup);
                    flexibleVertexData18.SetUV4(uv3, geometryGroup);
                    flexibleVertexData18.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData18);
                    break;
                case 19:
                    var flexibleVertexData19 = new FlexibleVertexData19();
                    flexibleVertexData19.SetPosition(position, geometryGroup);
                    flexibleVertexData19.SetNormal(normal, geometryGroup);
                    flexibleVertexData19.SetTangent(tangent, geometryGroup);
                    flexibleVertexData19.SetColor(color, geometryGroup);
                    flexibleVertexData19.SetUV1(uv0, geometryGroup);
                    flexibleVertexData19.SetUV2(uv1, geometryGroup);
                    flexibleVertexData19.SetUV3(uv2, geometryGroup);
                    flexibleVertexData19.SetUV4(uv3, geometryGroup);
                    flexibleVertexData19.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData19);
                    break;
                case 20:
                    var flexibleVertexData20 = new FlexibleVertexData20();
                    flexibleVertexData20.SetPosition(position, geometryGroup);
                    flexibleVertexData20.SetNormal(normal, geometryGroup);
                    flexibleVertexData20.SetTangent(tangent, geometryGroup);
                    flexibleVertexData20.SetColor(color, geometryGroup);
                    flexibleVertexData20.SetUV1(uv0, geometryGroup);
                    flexibleVertexData20.SetUV2(uv1, geometryGroup);
                    flexibleVertexData20.SetUV3(uv2, geometryGroup);
                    flexibleVertexData20.SetUV4(uv3, geometryGroup);
                    flexibleVertexData20.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData20);
                    break;
                case 21:
                    var flexibleVertexData21 = new FlexibleVertexData21();
                    flexibleVertexData21.SetPosition(position, geometryGroup);
                    flexibleVertexData21.SetNormal(normal, geometryGroup);
                    flexibleVertexData21.SetTangent(tangent, geometryGroup);
                    flexibleVertexData21.SetColor(color, geometryGroup);
                    flexibleVertexData21.SetUV1(uv0, geometryGroup);
                    flexibleVertexData21.SetUV2(uv1, geometryGroup);
                    flexibleVertexData21.SetUV3(uv2, geometryGroup);
                    flexibleVertexData21.SetUV4(uv3, geometryGroup);
                    flexibleVertexData21.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData21);
                    break;
                case 22:
                    var flexibleVertexData22 = new FlexibleVertexData22();
                    flexibleVertexData22.SetPosition(position, geometryGroup);
                    flexibleVertexData22.SetNormal(normal, geometryGroup);
                    flexibleVertexData22.SetTangent(tangent, geometryGroup);
                    flexibleVertexData22.SetColor(color, geometryGroup);
                    flexibleVertexData22.SetUV1(uv0, geometryGroup);
                    flexibleVertexData22.SetUV2(uv1, geometryGroup);
                    flexibleVertexData22.SetUV3(uv2, geometryGroup);
                    flexibleVertexData22.SetUV4(uv3, geometryGroup);
                    flexibleVertexData22.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData22);
                    break;
                case 23:
                    var flexibleVertexData23 = new FlexibleVertexData23();
                    flexibleVertexData23.SetPosition(position, geometryGroup);
                    flexibleVertexData23.SetNormal(normal, geometryGroup);
                    flexibleVertexData23.SetTangent(tangent, geometryGroup);
                    flexibleVertexData23.SetColor(color, geometryGroup);
                    flexibleVertexData23.SetUV1(uv0, geometryGroup);
                    flexibleVertexData23.SetUV2(uv1, geometryGroup);
                    flexibleVertexData23.SetUV3(uv2, geometryGroup);
                    flexibleVertexData23.SetUV4(uv3, geometryGroup);
                    flexibleVertexData23.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData23);
                    break;
                // A default BoneWeight is also all zeros, so an omitted bone weight passes zero
                // weights and zero bone indices to SetBoneWeight.
                case 24:
                    var flexibleVertexData24 = new FlexibleVertexData24();
                    flexibleVertexData24.SetPosition(position, geometryGroup);
                    flexibleVertexData24.SetNormal(normal, geometryGroup);
                    flexibleVertexData24.SetTangent(tangent, geometryGroup);
                    flexibleVertexData24.SetColor(color, geometryGroup);
                    flexibleVertexData24.SetUV1(uv0, geometryGroup);
                    flexibleVertexData24.SetUV2(uv1, geometryGroup);
                    flexibleVertexData24.SetUV3(uv2, geometryGroup);
                    flexibleVertexData24.SetUV4(uv3, geometryGroup);
                    flexibleVertexData24.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData24);
                    break;
                case 25:
                    var flexibleVertexData25 = new FlexibleVertexData25();
                    flexibleVertexData25.SetPosition(position, geometryGroup);
                    flexibleVertexData25.SetNormal(normal, geometryGroup);
                    flexibleVertexData25.SetTangent(tangent, geometryGroup);
                    flexibleVertexData25.SetColor(color, geometryGroup);
                    flexibleVertexData25.SetUV1(uv0, geometryGroup);
                    flexibleVertexData25.SetUV2(uv1, geometryGroup);
                    flexibleVertexData25.SetUV3(uv2, geometryGroup);
                    flexibleVertexData25.SetUV4(uv3, geometryGroup);
                    flexibleVertexData25.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData25);
                    break;
                case 26:
                    var flexibleVertexData26 = new FlexibleVertexData26();
                    flexibleVertexData26.SetPosition(position, geometryGroup);
                    flexibleVertexData26.SetNormal(normal, geometryGroup);
                    flexibleVertexData26.SetTangent(tangent, geometryGroup);
                    flexibleVertexData26.SetColor(color, geometryGroup);
                    flexibleVertexData26.SetUV1(uv0, geometryGroup);
                    flexibleVertexData26.SetUV2(uv1, geometryGroup);
                    flexibleVertexData26.SetUV3(uv2, geometryGroup);
                    flexibleVertexData26.SetUV4(uv3, geometryGroup);
                    flexibleVertexData26.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData26);
                    break;
                case 27:
                    var flexibleVertexData27 = new FlexibleVertexData27();
                    flexibleVertexData27.SetPosition(position, geometryGroup);
                    flexibleVertexData27.SetNormal(normal, geometryGroup);
                    flexibleVertexData27.SetTangent(tangent, geometryGroup);
                    flexibleVertexData27.SetColor(color, geometryGroup);
                    flexibleVertexData27.SetUV1(uv0, geometryGroup);
                    flexibleVertexData27.SetUV2(uv1, geometryGroup);
                    flexibleVertexData27.SetUV3(uv2, geometryGroup);
                    flexibleVertexData27.SetUV4(uv3, geometryGroup);
                    flexibleVertexData27.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData27);
                    break;
                case 28:
                    var flexibleVertexData28 = new FlexibleVertexData28();
                    flexibleVertexData28.SetPosition(position, geometryGroup);
                    flexibleVertexData28.SetNormal(normal, geometryGroup);
                    flexibleVertexData28.SetTangent(tangent, geometryGroup);
                    flexibleVertexData28.SetColor(color, geometryGroup);
                    flexibleVertexData28.SetUV1(uv0, geometryGroup);
                    flexibleVertexData28.SetUV2(uv1, geometryGroup);
                    flexibleVertexData28.SetUV3(uv2, geometryGroup);
                    flexibleVertexData28.SetUV4(uv3, geometryGroup);
                    flexibleVertexData28.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData28);
                    break;
                case 29:
                    var flexibleVertexData29 = new FlexibleVertexData29();
                    flexibleVertexData29.SetPosition(position, geometryGroup);
                    flexibleVertexData29.SetNormal(normal, geometryGroup);
                    flexibleVertexData29.SetTangent(tangent, geometryGroup);
                    flexibleVertexData29.SetColor(color, geometryGroup);
                    flexibleVertexData29.SetUV1(uv0, geometryGroup);
                    flexibleVertexData29.SetUV2(uv1, geometryGroup);
                    flexibleVertexData29.SetUV3(uv2, geometryGroup);
                    flexibleVertexData29.SetUV4(uv3, geometryGroup);
                    flexibleVertexData29.SetBoneWeight(boneWeight, geometryGroup);
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData29);
                    break;
                // This is the largest vertex type the switch can build. It must stay in step with
                // case 30 in BuildFlexibleGeometryGroup, or a group built there would add no
                // vertices here.
                case 30:
                    // Every one of the nine setters has an entry in this layout, since a count of
                    // 30 arises only when every attribute was enabled while the offsets were
                    // built.
                    var flexibleVertexData30 = new FlexibleVertexData30();
                    flexibleVertexData30.SetPosition(position, geometryGroup);
                    flexibleVertexData30.SetNormal(normal, geometryGroup);
                    flexibleVertexData30.SetTangent(tangent, geometryGroup);
                    flexibleVertexData30.SetColor(color, geometryGroup);
                    flexibleVertexData30.SetUV1(uv0, geometryGroup);
                    flexibleVertexData30.SetUV2(uv1, geometryGroup);
                    flexibleVertexData30.SetUV3(uv2, geometryGroup);
                    flexibleVertexData30.SetUV4(uv3, geometryGroup);
                    flexibleVertexData30.SetBoneWeight(boneWeight, geometryGroup);
                    // After the switch the method returns with no value, so it gives the caller no
                    // sign of whether a vertex was added.
                    geometry.AddVertex(assetLoaderContext, vertexIndex, flexibleVertexData30);
                    break;
            }
        }
    }
}
