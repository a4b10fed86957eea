/*
 * Collects one renderer category's draw calls for a frame in parallel per-slot arrays, then culls,
 * sorts and draws them. Callers reserve slots with Push and fill calls, world matrices, box
 * centers and extends, and positions. Cull turns each slot's box into clip space and stores
 * visibility, nearest depth and screen coverage. Sort builds an UberKey from feature bits,
 * texture, primitive and distance for every surviving slot, and orders them for some categories.
 * Draw groups neighbouring matching keys of a range into instanced batches, sets effect state only
 * when it changes, and issues the draws. Clear resets counts each frame, and Cull, Sort and Draw
 * must run in that order because each reads what the previous one wrote.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System;
using System.Text;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
  /// <summary>
  /// Slot i of calls, meshToWorldMatrices, centers, extends, positions, meshToScreenMatrices and
  /// cullResults all describe the same submitted call. sortedKeys is indexed by render rank, and
  /// the sorted* arrays and atmosphereUniforms by position inside the range currently being drawn.
  /// </summary>
  public class UberCallList
  {
    /// <summary>
    /// Filled by callers through the slots Push returns; Resize keeps its contents when growing, as
    /// it does for the world matrices, centers, extends and positions that callers also fill.
    /// </summary>
    internal UberCall[] calls;
    internal Matrix[] meshToWorldMatrices;
    /// <summary>
    /// Mesh-to-world times the camera-space view-projection, recomputed for every slot at the start
    /// of each Cull.
    /// </summary>
    internal Matrix[] meshToScreenMatrices;
    /// <summary>
    /// Box center and half-size per slot in mesh space; Cull builds the eight corners as center
    /// plus or minus extend on each axis.
    /// </summary>
    internal Vector3[] centers;
    internal Vector3[] extends;
    /// <summary>
    /// Per-slot position; Draw copies it into sortedUpVectors, where its length and direction give
    /// the height, up vector and ground vector.
    /// </summary>
    internal Vector3[] positions;
    /// <summary>
    /// Written by Cull for slots 0 to count - 1 and read by Sort at the same index.
    /// </summary>
    internal CullResult[] cullResults;
    /// <summary>
    /// First slot handed out by the latest Push.
    /// </summary>
    private int index;
    /// <summary>
    /// Number of slots reserved since the last Clear; Cull and Sort run over slots 0 to count - 1.
    /// </summary>
    private int count;
    /// <summary>
    /// Number of keys Sort wrote to sortedKeys, that is the slots that passed both the frustum test
    /// and the two-pixel size test.
    /// </summary>
    internal int sortedKeyCount;

    /// <summary>
    /// Each key stores its source slot in index, so after sorting sortedKeys[rank].index maps
    /// render order back to the per-slot arrays.
    /// </summary>
    internal UberKey[] sortedKeys;
    private int[] intersections;

    private Vector3[] transformedMins;
    private Vector3[] transformedMaxs;
    private Matrix[] meshToViewMatrices;
    private Matrix[] symetricMeshToViewMatrices;
    /// <summary>
    /// Batch-local copies filled at the start of Draw, indexed by rank minus beginKey, so the
    /// members of one batch sit next to each other.
    /// </summary>
    private Matrix[] sortedMeshToWorldMatrices;
    /// <summary>
    /// Holds the copied positions first, then unit up vectors after Draw normalizes them.
    /// </summary>
    private Vector3[] sortedUpVectors;
    private Vector3[] sortedGroundVectors;
    /// <summary>
    /// Length of each copied position before normalization; Draw derives the height value from it.
    /// </summary>
    private float[] sortedDistances;
    /// <summary>
    /// Filled by Renderer.GetAtmosphereUniforms for the batch-local range; supplies aerial and
    /// attenuation per drawn key.
    /// </summary>
    private Renderer.AtmosphereUniform[] atmosphereUniforms;

    /// <summary>
    /// Number of batches Draw has issued since the last Clear, summed over every Draw call in the
    /// frame.
    /// </summary>
    private int uniqueCount;
    /// <summary>
    /// These three count rendered keys by the depth mode Sort chose for them; Clear resets them.
    /// </summary>
    private int linearCount;
    private int vertexLogCount;
    private int pixelLogCount;
    private int triangleCount;

    /// <summary>
    /// Renderer category; it picks the shader features in Sort, whether the keys are sorted, and
    /// which instance layout Draw uploads.
    /// </summary>
    private Renderer.Type type;

    /// <summary>
    /// Start slot of the most recent Push, the same value Push returned.
    /// </summary>
    public int Index { get { return index; } }

    /// <summary>
    /// Sizes every array to size up front, so Push does not reallocate until more than size slots
    /// are reserved in one frame.
    /// </summary>
    internal UberCallList(int size, Renderer.Type type)
    {
      this.type = type;

      index = 0;
      count = 0;
      sortedKeyCount = 0;
      uniqueCount = 0;

      Resize(size);

      calls = new UberCall[size];

      linearCount = 0;
      vertexLogCount = 0;
      pixelLogCount = 0;
    }

    /// <summary>
    /// Appends one line of statistics. Culled is count minus sortedKeyCount, so it includes slots
    /// dropped for covering under two pixels as well as those outside the frustum; Unique is the
    /// number of batches, so Rendered minus Unique is how many draws instancing saved.
    /// </summary>
    internal void ToString(StringBuilder builder)
    {
      builder.
        Append(" Submitted : ").AppendDecimal((long)count).
        Append(" | Culled : ").AppendDecimal((long)(count - sortedKeyCount)).
        Append(" | Rendered : ").AppendDecimal((long)sortedKeyCount).
        Append(" | Unique : ").AppendDecimal((long)uniqueCount).
        Append(" | Linear : ").AppendDecimal((long)linearCount).
        Append(" | Vertex : ").AppendDecimal((long)vertexLogCount).
        Append(" | Pixel : ").AppendDecimal((long)pixelLogCount).
        Append(" | Triangles : ").AppendDecimal((long)triangleCount).
        AppendLine();
    }

    /// <summary>
    /// Resets counts only; array contents and capacity stay, and slots are overwritten by the next
    /// Push and fill. Without it, Push keeps appending after the previous frame's slots.
    /// </summary>
    internal void Clear()
    {
      index = 0;
      count = 0;
      sortedKeyCount = 0;
      uniqueCount = 0;
      linearCount = 0;
      vertexLogCount = 0;
      pixelLogCount = 0;
    }

    /// <summary>
    /// Array.Resize keeps existing entries, which matters for the five caller-filled arrays because
    /// slots written before a Push must survive the growth. The remaining arrays are recomputed in
    /// each Cull, Sort or Draw, so they are simply reallocated at the new size.
    /// </summary>
    private void Resize(int size)
    {
      Array.Resize(ref calls, size);
      Array.Resize(ref meshToWorldMatrices, size);
      Array.Resize(ref centers, size);
      Array.Resize(ref extends, size);
      Array.Resize(ref positions, size);
      meshToScreenMatrices = new Matrix[size];
      transformedMins = new Vector3[size];
      transformedMaxs = new Vector3[size];
      meshToViewMatrices = new Matrix[size];
      symetricMeshToViewMatrices = new Matrix[size];
      intersections = new int[size];
      sortedKeys = new UberKey[size];
      sortedMeshToWorldMatrices = new Matrix[size];
      sortedUpVectors = new Vector3[size];
      sortedGroundVectors = new Vector3[size];
      sortedDistances = new float[size];
      atmosphereUniforms = new Renderer.AtmosphereUniform[size];
      cullResults = new CullResult[size];
    }

    /// <summary>
    /// Reserves countToPush consecutive slots and returns the first. With count 10 and countToPush
    /// 3 it returns 10 and count becomes 13; if the arrays hold 12 they grow to exactly 13, with no
    /// spare room. The caller then fills slots 10, 11 and 12.
    /// </summary>
    internal int Push(int countToPush)
    {
      index = count;
      count = count + countToPush;

      int size = calls.Length;
      if (count > size)
      {
        Resize(count);
      }

      return index;
    }

    /// <summary>
    /// Frustum test of each slot's box: the eight corners are transformed to clip space and the box
    /// is rejected only when every corner lies outside the same plane. Left, right, bottom, top and
    /// near planes are tested; there is no far-plane test. It also records the smallest corner w
    /// and the size of the projected screen rectangle for Sort.
    /// </summary>
    internal void Cull()
    {
      if (count == 0)
        return;

      // Transforms all count slots in one call; each result maps mesh-space points straight to
      // clip space, so the corner code needs only one matrix per slot.
      Matrix.Multiply(
        meshToWorldMatrices,
        InfiniteRunwayCore.Instance.ShadingData.RenderProj.cameraSpaceViewProjectionF,
        meshToScreenMatrices,
        count);

      for (int i = 0; i < count; ++i)
      {
        ref Vector3 center = ref centers[i];
        ref Vector3 extend = ref extends[i];
        ref Matrix meshToScreenMatrix = ref meshToScreenMatrices[i];

        // Corner extremes of the box; extend is a half-size, so center (0,0,0) with extend (1,2,3)
        // spans -1..1, -2..2 and -3..3.
        float minx = center.X - extend.X;
        float miny = center.Y - extend.Y;
        float minz = center.Z - extend.Z;
        float maxx = center.X + extend.X;
        float maxy = center.Y + extend.Y;
        float maxz = center.Z + extend.Z;

        // Each corner is x times row 1 plus y times row 2 plus z times row 3 plus row 4. The
        // products of each min or max coordinate with its matrix row are computed once and shared,
        // since every product appears in four of the eight corners.
        float minxM11 = minx * meshToScreenMatrix.M11;
        float minxM12 = minx * meshToScreenMatrix.M12;
        float minxM13 = minx * meshToScreenMatrix.M13;
        float minxM14 = minx * meshToScreenMatrix.M14;

        float maxyM21 = maxy * meshToScreenMatrix.M21;
        float maxyM22 = maxy * meshToScreenMatrix.M22;
        float maxyM23 = maxy * meshToScreenMatrix.M23;
        float maxyM24 = maxy * meshToScreenMatrix.M24;

        float maxzM31 = maxz * meshToScreenMatrix.M31;
        float maxzM32 = maxz * meshToScreenMatrix.M32;
        float maxzM33 = maxz * meshToScreenMatrix.M33;
        float maxzM34 = maxz * meshToScreenMatrix.M34;

        // Row 4, the translation, is folded into the z terms here, so each corner below needs only
        // two additions per component.
        float maxz0 = maxzM31 + meshToScreenMatrix.M41;
        float maxz1 = maxzM32 + meshToScreenMatrix.M42;
        float maxz2 = maxzM33 + meshToScreenMatrix.M43;
        float maxz3 = maxzM34 + meshToScreenMatrix.M44;

        float maxyMaxz0 = maxyM21 + maxz0;
        float maxyMaxz1 = maxyM22 + maxz1;
        float maxyMaxz2 = maxyM23 + maxz2;
        float maxyMaxz3 = maxyM24 + maxz3;

        // Vertex 0
        // { minx, maxy, maxz, 1.0f }
        float x0 = minxM11 + maxyMaxz0;
        float y0 = minxM12 + maxyMaxz1;
        float z0 = minxM13 + maxyMaxz2;
        float w0 = minxM14 + maxyMaxz3;

        // Vertex 1
        // { maxx, maxy, maxz, 1.0f }
        float maxxM11 = maxx * meshToScreenMatrix.M11;
        float maxxM12 = maxx * meshToScreenMatrix.M12;
        float maxxM13 = maxx * meshToScreenMatrix.M13;
        float maxxM14 = maxx * meshToScreenMatrix.M14;

        float x1 = maxxM11 + maxyMaxz0;
        float y1 = maxxM12 + maxyMaxz1;
        float z1 = maxxM13 + maxyMaxz2;
        float w1 = maxxM14 + maxyMaxz3;

        float minyM21 = miny * meshToScreenMatrix.M21;
        float minyM22 = miny * meshToScreenMatrix.M22;
        float minyM23 = miny * meshToScreenMatrix.M23;
        float minyM24 = miny * meshToScreenMatrix.M24;

        float minyMaxz0 = minyM21 + maxz0;
        float minyMaxz1 = minyM22 + maxz1;
        float minyMaxz2 = minyM23 + maxz2;
        float minyMaxz3 = minyM24 + maxz3;

        // Vertex 2
        // { maxx, miny, maxz, 1.0f }
        float x2 = maxxM11 + minyMaxz0;
        float y2 = maxxM12 + minyMaxz1;
        float z2 = maxxM13 + minyMaxz2;
        float w2 = maxxM14 + minyMaxz3;

        // Vertex 3
        // { minx, miny, maxz, 1.0f }
        float x3 = minxM11 + minyMaxz0;
        float y3 = minxM12 + minyMaxz1;
        float z3 = minxM13 + minyMaxz2;
        float w3 = minxM14 + minyMaxz3;

        float minzM31 = minz * meshToScreenMatrix.M31;
        float minzM32 = minz * meshToScreenMatrix.M32;
        float minzM33 = minz * meshToScreenMatrix.M33;
        float minzM34 = minz * meshToScreenMatrix.M34;

        float minz0 = minzM31 + meshToScreenMatrix.M41;
        float minz1 = minzM32 + meshToScreenMatrix.M42;
        float minz2 = minzM33 + meshToScreenMatrix.M43;
        float minz3 = minzM34 + meshToScreenMatrix.M44;

        float maxyMinz0 = maxyM21 + minz0;
        float maxyMinz1 = maxyM22 + minz1;
        float maxyMinz2 = maxyM23 + minz2;
        float maxyMinz3 = maxyM24 + minz3;

        // Vertex 4
        // { minx, maxy, minz, 1.0f }
        float x4 = minxM11 + maxyMinz0;
        float y4 = minxM12 + maxyMinz1;
        float z4 = minxM13 + maxyMinz2;
        float w4 = minxM14 + maxyMinz3;

        // Vertex 5
        // { maxx, maxy, minz, 1.0f }
        float x5 = maxxM11 + maxyMinz0;
        float y5 = maxxM12 + maxyMinz1;
        float z5 = maxxM13 + maxyMinz2;
        float w5 = maxxM14 + maxyMinz3;

        float minyMinz0 = minyM21 + minz0;
        float minyMinz1 = minyM22 + minz1;
        float minyMinz2 = minyM23 + minz2;
        float minyMinz3 = minyM24 + minz3;

        // Vertex 6
        // { maxx, miny, minz, 1.0f }
        float x6 = maxxM11 + minyMinz0;
        float y6 = maxxM12 + minyMinz1;
        float z6 = maxxM13 + minyMinz2;
        float w6 = maxxM14 + minyMinz3;

        // Vertex 7
        // { minx, miny, minz, 1.0f }
        float x7 = minxM11 + minyMinz0;
        float y7 = minxM12 + minyMinz1;
        float z7 = minxM13 + minyMinz2;
        float w7 = minxM14 + minyMinz3;

        // Cull
        bool visible = true;

        // For each plane the box stays if at least one corner is inside it: -w <= x for the left
        // side, x <= w for the right. If all eight corners have x < -w the box lies wholly beyond
        // the left plane and is culled. A box intersecting the tested planes is never rejected,
        // while one outside near a frustum corner can still pass.
        visible &= x0 >= -w0 || x1 >= -w1 || x2 >= -w2 || x3 >= -w3 || x4 >= -w4 || x5 >= -w5 || x6 >= -w6 || x7 >= -w7;
        visible &= x0 <= w0 || x1 <= w1 || x2 <= w2 || x3 <= w3 || x4 <= w4 || x5 <= w5 || x6 <= w6 || x7 <= w7;

        visible &= y0 >= -w0 || y1 >= -w1 || y2 >= -w2 || y3 >= -w3 || y4 >= -w4 || y5 >= -w5 || y6 >= -w6 || y7 >= -w7;
        visible &= y0 <= w0 || y1 <= w1 || y2 <= w2 || y3 <= w3 || y4 <= w4 || y5 <= w5 || y6 <= w6 || y7 <= w7;

        // Near plane only, with clip z in the 0 to w range: a box is dropped when every corner has
        // z < 0. No z <= w test is made, so distance alone never culls.
        visible &= z0 >= 0.0f || z1 >= 0.0f || z2 >= 0.0f || z3 >= 0.0f || z4 >= 0.0f || z5 >= 0.0f || z6 >= 0.0f || z7 >= 0.0f;

        // Smallest clip w over the corners; for a perspective projection this is the depth of the
        // nearest corner, stored as Distance and used by Sort as the distance key.
        float minW = w0;

        if (w1 < minW) minW = w1;
        if (w2 < minW) minW = w2;
        if (w3 < minW) minW = w3;
        if (w4 < minW) minW = w4;
        if (w5 < minW) minW = w5;
        if (w6 < minW) minW = w6;
        if (w7 < minW) minW = w7;

        // Divides by each corner's own w; the results feed only the rectangle extremes below,
        // which are ignored when minW is not positive.
        x0 /= w0;
        y0 /= w0;
        x1 /= w1;
        y1 /= w1;
        x2 /= w2;
        y2 /= w2;
        x3 /= w3;
        y3 /= w3;
        x4 /= w4;
        y4 /= w4;
        x5 /= w5;
        y5 /= w5;
        x6 /= w6;
        y6 /= w6;
        x7 /= w7;
        y7 /= w7;

        // Axis-aligned bounds of the projected corners. Corners inside the view lie in -1 to 1,
        // but corners beyond the sides push these past that range, so the width can exceed 2.
        float minOX = x0;

        if (x1 < minOX) minOX = x1;
        if (x2 < minOX) minOX = x2;
        if (x3 < minOX) minOX = x3;
        if (x4 < minOX) minOX = x4;
        if (x5 < minOX) minOX = x5;
        if (x6 < minOX) minOX = x6;
        if (x7 < minOX) minOX = x7;

        float minOY = y0;

        if (y1 < minOY) minOY = y1;
        if (y2 < minOY) minOY = y2;
        if (y3 < minOY) minOY = y3;
        if (y4 < minOY) minOY = y4;
        if (y5 < minOY) minOY = y5;
        if (y6 < minOY) minOY = y6;
        if (y7 < minOY) minOY = y7;

        float maxOX = x0;

        if (x1 > maxOX) maxOX = x1;
        if (x2 > maxOX) maxOX = x2;
        if (x3 > maxOX) maxOX = x3;
        if (x4 > maxOX) maxOX = x4;
        if (x5 > maxOX) maxOX = x5;
        if (x6 > maxOX) maxOX = x6;
        if (x7 > maxOX) maxOX = x7;

        float maxOY = y0;

        if (y1 > maxOY) maxOY = y1;
        if (y2 > maxOY) maxOY = y2;
        if (y3 > maxOY) maxOY = y3;
        if (y4 > maxOY) maxOY = y4;
        if (y5 > maxOY) maxOY = y5;
        if (y6 > maxOY) maxOY = y6;
        if (y7 > maxOY) maxOY = y7;

        // Written for every slot, visible or not, so Sort can read cullResults[i] for each i below
        // count.
        ref CullResult result = ref cullResults[i];
        result.Visible = visible;
        result.Distance = minW;
        // The width and height of the screen-space bounding rectangle, in NDC units, where 2
        // covers the whole screen. A box reaching behind the eye (a corner with w <= 0) has no
        // such rectangle from the divide: it is taken to cover the whole screen.
        result.CoverageWidth = minW > 0 ? maxOX - minOX : 2;
        result.CoverageHeight = minW > 0 ? maxOY - minOY : 2;
      }
    }

    /// <summary>
    /// Builds one UberKey per slot that survived Cull and is at least two pixels wide and high,
    /// then sorts the keys for Opaque, Decal and Pavement. Choices shared by the frame (quality,
    /// renderer type) are resolved once before the loop; each material's textures, emissive flags
    /// and the screen size then pick the remaining feature bits.
    /// </summary>
    internal void Sort()
    {
      // Atmosphere
      AtmosphereV2 atmosphere = InfiniteRunwayCore.Instance.Atmosphere;

      // The *Opaque set is applied to calls whose material has a GlossOcclusionMetal texture or,
      // for Normal, a normal texture; the *Transparent set to calls without it. A quality value
      // outside the three cases leaves every choice at its default.
      UberEffectFeature.AmbientDiffuse ambientDiffuse = default;
      UberEffectFeature.AmbientSpecular ambientSpecular = default;
      UberEffectFeature.Gloss glossOpaque = default;
      UberEffectFeature.Occlusion occlusionOpaque = default;
      UberEffectFeature.Metal metalOpaque = default;
      UberEffectFeature.Normal normalOpaque = default;
      UberEffectFeature.Gloss glossTransparent = default;
      UberEffectFeature.Occlusion occlusionTransparent = default;
      UberEffectFeature.Metal metalTransparent = default;
      UberEffectFeature.Normal normalTransparent = default;

      RenderingQuality renderingQuality = ApplicationSettings.Instance.RenderingQuality;
      switch (renderingQuality)
      {
        // Low turns off ambient specular, gloss and metal; High differs from Medium only in the
        // normal mode for materials with a normal texture.
        case RenderingQuality.Low:
          ambientDiffuse = UberEffectFeature.AmbientDiffuse.Sh;
          ambientSpecular = UberEffectFeature.AmbientSpecular.None;
          glossOpaque = UberEffectFeature.Gloss.None;
          occlusionOpaque = UberEffectFeature.Occlusion.Yes;
          metalOpaque = UberEffectFeature.Metal.None;
          normalOpaque = UberEffectFeature.Normal.Map;
          glossTransparent = UberEffectFeature.Gloss.None;
          occlusionTransparent = UberEffectFeature.Occlusion.None;
          metalTransparent = UberEffectFeature.Metal.None;
          normalTransparent = UberEffectFeature.Normal.Map;
          break;
        case RenderingQuality.Medium:
          ambientDiffuse = UberEffectFeature.AmbientDiffuse.Sh;
          ambientSpecular = UberEffectFeature.AmbientSpecular.Reflection;
          glossOpaque = UberEffectFeature.Gloss.Texture;
          occlusionOpaque = UberEffectFeature.Occlusion.Yes;
          metalOpaque = UberEffectFeature.Metal.Texture;
          normalOpaque = UberEffectFeature.Normal.NormalMap;
          glossTransparent = UberEffectFeature.Gloss.Input;
          occlusionTransparent = UberEffectFeature.Occlusion.None;
          metalTransparent = UberEffectFeature.Metal.Input;
          normalTransparent = UberEffectFeature.Normal.NormalMap;
          break;
        case RenderingQuality.High:
          ambientDiffuse = UberEffectFeature.AmbientDiffuse.Sh;
          ambientSpecular = UberEffectFeature.AmbientSpecular.Reflection;
          glossOpaque = UberEffectFeature.Gloss.Texture;
          occlusionOpaque = UberEffectFeature.Occlusion.Yes;
          metalOpaque = UberEffectFeature.Metal.Texture;
          normalOpaque = UberEffectFeature.Normal.NormalMapRoad;
          glossTransparent = UberEffectFeature.Gloss.Input;
          occlusionTransparent = UberEffectFeature.Occlusion.None;
          metalTransparent = UberEffectFeature.Metal.Input;
          normalTransparent = UberEffectFeature.Normal.NormalMap;
          break;
      }

      // Reused for every slot: the type switch fills the fields shared by all calls, and the loop
      // reassigns the per-call fields each iteration so no value from an earlier slot carries
      // over.
      UberEffectFeatureCollection features = default;

      // Depth mode for large and small on-screen objects; Opaque and Transparent keep these
      // defaults, while the other types set both to one mode so size has no effect.
      EffectFeature.Depth depthOpaque = EffectFeature.Depth.Pixel;
      EffectFeature.Depth depthTransparent = EffectFeature.Depth.Vertex;

      switch (type)
      {
        case Renderer.Type.Opaque:
          features.Up = UberEffectFeature.Up.Sphere;
          features.DirectDiffuse = UberEffectFeature.DirectDiffuse.Yes;
          features.DirectSpecular = UberEffectFeature.DirectSpecular.Yes;
          features.AmbientDiffuse = ambientDiffuse;
          features.AmbientSpecular = ambientSpecular;
          break;
        case Renderer.Type.Transparent:
          features.Up = UberEffectFeature.Up.Sphere;
          features.Output = EffectFeature.Output.AdditiveSmoke;
          features.Atmosphere = atmosphere.AtmosphereFeature;
          features.Fog = atmosphere.FogFeature;
          features.Clouds = atmosphere.CloudsFeature;
          features.DirectDiffuse = UberEffectFeature.DirectDiffuse.Yes;
          features.DirectSpecular = UberEffectFeature.DirectSpecular.Yes;
          features.AmbientDiffuse = ambientDiffuse;
          features.AmbientSpecular = ambientSpecular;
          break;
        // Pavement, Decal, Terrain and Light set the no-texture gloss, occlusion and metal choices
        // to None whatever the quality; Pavement keeps the quality's no-texture normal mode.
        case Renderer.Type.Pavement:
          features.Up = UberEffectFeature.Up.Plane;
          features.DirectDiffuse = UberEffectFeature.DirectDiffuse.Yes;
          features.DirectSpecular = UberEffectFeature.DirectSpecular.No;
          features.AmbientDiffuse = UberEffectFeature.AmbientDiffuse.Direct;
          features.AmbientSpecular = UberEffectFeature.AmbientSpecular.None;
          glossTransparent = UberEffectFeature.Gloss.None;
          occlusionTransparent = UberEffectFeature.Occlusion.None;
          metalTransparent = UberEffectFeature.Metal.None;
          depthOpaque = EffectFeature.Depth.Linear;
          depthTransparent = EffectFeature.Depth.Linear;
          break;
        case Renderer.Type.Decal:
          features.Up = UberEffectFeature.Up.Sphere;
          features.Output = EffectFeature.Output.Decal;
          features.DirectDiffuse = UberEffectFeature.DirectDiffuse.Yes;
          features.AmbientDiffuse = UberEffectFeature.AmbientDiffuse.Sh;
          glossTransparent = UberEffectFeature.Gloss.None;
          occlusionTransparent = UberEffectFeature.Occlusion.None;
          metalTransparent = UberEffectFeature.Metal.None;
          normalTransparent = UberEffectFeature.Normal.NormalMap;
          depthOpaque = EffectFeature.Depth.Linear;
          depthTransparent = EffectFeature.Depth.Linear;
          break;
        case Renderer.Type.Terrain:
          features.Up = UberEffectFeature.Up.Plane;
          features.Atmosphere = atmosphere.AtmosphereFeature;
          features.DirectDiffuse = UberEffectFeature.DirectDiffuse.Yes;
          features.AmbientDiffuse = UberEffectFeature.AmbientDiffuse.Direct;
          // Overwritten per call in the loop, which sets Albedo from whether the material has an
          // albedo texture.
          features.Albedo = UberEffectFeature.Albedo.Map;
          glossTransparent = UberEffectFeature.Gloss.None;
          occlusionTransparent = UberEffectFeature.Occlusion.None;
          metalTransparent = UberEffectFeature.Metal.None;
          normalTransparent = UberEffectFeature.Normal.NormalMap;
          depthOpaque = EffectFeature.Depth.Vertex;
          depthTransparent = EffectFeature.Depth.Vertex;
          break;
        case Renderer.Type.Light:
          features.Output = EffectFeature.Output.Decal;
          features.Up = UberEffectFeature.Up.Plane;
          features.Albedo = UberEffectFeature.Albedo.None;
          glossTransparent = UberEffectFeature.Gloss.None;
          occlusionTransparent = UberEffectFeature.Occlusion.None;
          metalTransparent = UberEffectFeature.Metal.None;
          normalTransparent = UberEffectFeature.Normal.None;
          depthOpaque = EffectFeature.Depth.Vertex;
          depthTransparent = EffectFeature.Depth.Vertex;
          break;
      }

      // Half sizes convert NDC coverage to pixels: coverage 2, the full screen, times half the
      // width gives the whole viewport width.
      Viewport viewport = InfiniteRunwayGame.Instance.GraphicsDevice.Viewport;
      float viewportHalfWidth = viewport.Width * 0.5f;
      float viewportHalfHeight = viewport.Height * 0.5f;

      // Keys are rebuilt from zero on each Sort.
      sortedKeyCount = 0;

      for (int i = 0; i < count; ++i)
      {
        CullResult cullResult = cullResults[i];
        float pixelWidth = cullResult.CoverageWidth * viewportHalfWidth;
        float pixelHeight = cullResult.CoverageHeight * viewportHalfHeight;

        // Skips slots that failed the frustum test or project to under two pixels on either axis.
        // With a 1280-pixel viewport a coverage width of 0.003 gives 0.003 * 640 = 1.92 pixels, so
        // the slot is dropped.
        if (!cullResult.Visible || pixelWidth < 2 || pixelHeight < 2)
          continue;

        ref UberCall call = ref calls[i];
        ref UberEffectMaterial material = ref Renderer.materials[call.MaterialIndex];

        // Whether the material has this texture picks between the two sets chosen above.
        if (material.GlossOcclusionMetal.IsValidResourceHandle())
        {
          features.Gloss = glossOpaque;
          features.Occlusion = occlusionOpaque;
          features.Metal = metalOpaque;
        }
        else
        {
          features.Gloss = glossTransparent;
          features.Occlusion = occlusionTransparent;
          features.Metal = metalTransparent;
        }

        features.Normal = material.Normal.IsValidResourceHandle() ? normalOpaque : normalTransparent;
        features.Albedo = material.Albedo.IsValidResourceHandle() ? UberEffectFeature.Albedo.Map : UberEffectFeature.Albedo.Color;

        // Fraction of the screen area covered, since the full screen is 2 by 2 = 4 NDC units. A
        // box 1 wide and 0.5 high gives 1 * 0.5 * 0.25 = 0.125, above 0.1, so it takes
        // depthOpaque; smaller ones take depthTransparent.
        float pixelSceenSize = (cullResult.CoverageWidth * cullResult.CoverageHeight) * 0.25f;
        features.Depth = pixelSceenSize > 0.1f ? depthOpaque : depthTransparent;
        features.Emissive = UberEffectFeature.Emissive.None;
        // Emissive is turned on only when the material has an emissive texture. Light calls then
        // use the Light mode and drop albedo; other types need EnableEmissive == 1, and unless
        // ManualEmissive is 1 they also need the atmosphere to report no daylight.
        if (material.Emissive.IsValidResourceHandle())
        {
          if (type == Renderer.Type.Light)
          {
            features.Emissive = UberEffectFeature.Emissive.Light;
            features.Albedo = UberEffectFeature.Albedo.None;
          }
          else
          {
            if (material.ManualEmissive == 1)
            {
              if (material.EnableEmissive == 1)
                features.Emissive = UberEffectFeature.Emissive.Manual;
            }
            else
            {
              if (!atmosphere.DayLight && material.EnableEmissive == 1)
                features.Emissive = UberEffectFeature.Emissive.Manual;
            }
          }
        }

        // The key remembers its source slot so Draw can reach the call, matrix and position after
        // sorting.
        sortedKeys[sortedKeyCount].index = i;

        features.Layer = call.LayerIndex;

        long textureKey;
        long renderKey;
        long distanceKey;

        // Pavement keys get a texture key equal to the slot and primitive -1, so no two Pavement
        // keys share a texture key and Draw issues each as its own batch. The call's own output
        // mode goes into the feature bits, and the distance key is 0.
        if (type == Renderer.Type.Pavement)
        {
          features.Output = (EffectFeature.Output)call.Output;

          textureKey = i; // Bypass batching
          renderKey = -1; // Only one per state (look no further)
          distanceKey = 0;
        }
        else
        {
          // Other types batch on material textures and primitive; the distance key is the nearest
          // corner depth truncated to a whole number, so 12.7 becomes 12.
          textureKey = material.ComputeTextureKey();
          renderKey = call.PrimitiveIndex;
          distanceKey = (long)cullResult.Distance;
        }

        // features.Key.Data packs every feature field into one long; Draw compares these longs to
        // decide whether neighbouring keys can share an instanced draw and whether the effect must
        // be reconfigured.
        sortedKeys[sortedKeyCount].features = features.Key.Data;
        sortedKeys[sortedKeyCount].textures = textureKey;
        sortedKeys[sortedKeyCount].primitive = renderKey;
        sortedKeys[sortedKeyCount].distance = distanceKey;
        ++sortedKeyCount;

        switch (features.Depth)
        {
          case EffectFeature.Depth.Linear:
            ++linearCount;
            break;
          case EffectFeature.Depth.Vertex:
            ++vertexLogCount;
            break;
          case EffectFeature.Depth.Pixel:
            ++pixelLogCount;
            break;
        }
      }

      // Opaque, Decal and Pavement keys are put in UberKey's own order so matching keys become
      // neighbours and batch together. Transparent, Terrain and Light keys stay in slot order, the
      // order callers pushed them.
      switch (type)
      {
        case Renderer.Type.Opaque:
        case Renderer.Type.Decal:
        case Renderer.Type.Pavement:
          Array.Sort(sortedKeys, 0, sortedKeyCount);
          break;
        case Renderer.Type.Transparent:
        case Renderer.Type.Terrain:
        case Renderer.Type.Light:
          break;
      }
    }

    /// <summary>
    /// Draws the keys from beginKey up to but not including endKey, in reverse rank when revert is
    /// true. It copies each key's matrix and position into batch-local arrays, derives atmosphere,
    /// up, ground and height data, groups runs of neighbouring keys with equal features, primitive
    /// and textures into batches, and issues one draw per batch. Sort must have run this frame, and
    /// endKey must not exceed sortedKeyCount.
    /// </summary>
    internal void Draw(ShadingProjection shadingProj, int currentFrame, int beginKey, int endKey, bool revert = false)
    {
      int instancedBatchCount = 0;

      RenderingQuality renderingQuality = ApplicationSettings.Instance.RenderingQuality;

      Texture2D depthTexture = InfiniteRunwayGame.Instance.CurrentDepthTexture;

      // Batch instances
      int batchCount = endKey - beginKey;
      // Makes room for up to one batch per key in Renderer.instances before the grouping loop
      // writes to it.
      Renderer.EnsureCapacity(batchCount);

      ShadingData shadingData = InfiniteRunwayCore.Instance.ShadingData;
      AtmosphereV2 atmosphere = InfiniteRunwayCore.Instance.Atmosphere;
      TextureCube environmentCubemap = InfiniteRunwayGame.Instance.CurrentEnvironment;

      for (int sortedKeyIndex = beginKey; sortedKeyIndex < endKey; ++sortedKeyIndex)
      {
        // Batch-local position is rank minus beginKey in either direction, so the copies stay in
        // sorted order even when revert walks the range backwards.
        int ranking = revert ? (endKey - sortedKeyIndex - 1) : sortedKeyIndex;
        int originalKeyIndex = sortedKeys[ranking].index;
        int batchedRanking = ranking - beginKey;
        sortedMeshToWorldMatrices[batchedRanking] = meshToWorldMatrices[originalKeyIndex];
        sortedUpVectors[batchedRanking] = positions[originalKeyIndex];
      }

      // Compute atmosphere uniforms 
      Renderer.GetAtmosphereUniforms(sortedUpVectors, atmosphereUniforms, batchCount, type);

      // Four bulk steps over the batch: store each position's length, divide to get a unit up
      // vector, scale it by 6371.0, and subtract the shading camera position to get a ground
      // vector relative to the camera. A position of length 6,372,000 later gives a height of
      // 6,372,000 * 0.001 - 6371.0 = 1.0.
      Vector3.Length(sortedUpVectors, sortedDistances, batchCount);
      Vector3.Divide(sortedUpVectors, sortedDistances, sortedUpVectors, batchCount);
      Vector3.Multiply(sortedUpVectors, 6371.0, sortedGroundVectors, batchCount);
      Vector3.Subtract(sortedGroundVectors, ref shadingData.shadingCameraPositionF, sortedGroundVectors, batchCount);

      // Render batched instances
      UberEffect currentEffect = null;
      // Cached effect state. currentFeatures starts at long.MaxValue and currentEffect at null so
      // the first batch configures the effect; the other values are reset whenever it is
      // reconfigured.
      long currentFeatures = long.MaxValue;
      GraphicsResourceHandle currentAlbedo = default;
      GraphicsResourceHandle currentEmissive = default;
      GraphicsResourceHandle currentNormal = default;
      GraphicsResourceHandle currentGlossOcclusionMetal = default;
      Vector4 currentAlbedoColor = default;
      Vector4 currentEmissiveColor = default;
      Vector3 currentAerial = default;
      Vector4 currentAttenuation = default;
      Vector4 currentReflectanceFactor = default;
      Vector4 currentGlossOcclusionMetalFactor = default;
      // A material scale of zero is replaced with one before comparing, so this zero start value
      // can never match and the first batch after a reset sets the scale.
      Vector2 currentTextureScale = Vector2.Zero;
      Vector2 currentTextureOffset = Vector2.One;
      Vector3 currentGround = default;
      float currentUpX = 0;
      float currentUpY = 0;
      float currentUpZ = 0;
      float currentHeight = 0;
      int currentInstanceCount = 0;
      byte currentScale = 0;

      // Highest mip index of the environment cubemap, 0 when there is none; a cubemap with 8
      // levels gives 7.
      float environmentMipCount = environmentCubemap is null ? 0 : environmentCubemap.LevelCount - 1;

      int instanceCount = 1;
      bool batch = false;
      // Each key either extends the current run or closes it. A run closes on a user-buffer call,
      // a primitive of -1, the last key of the range, or when the next key in walking order
      // differs in features, primitive or textures. The batch record stores the closing key and
      // the run length.
      for (int key = beginKey; key < endKey; ++key)
      {
        int ranking = revert ? (endKey - key - 1) : key;

        UberKey currentKey = sortedKeys[ranking];

        if (calls[currentKey.index].BufferType == BufferType.UserBuffer)
        {
          batch = true;
        }
        else if (key + 1 < endKey)
        {
          if (currentKey.primitive == -1) // No batching 
          {
            batch = true;
          }
          else
          {
            // Next key in walking order, one rank lower when revert is set; the key + 1 < endKey
            // guard keeps this read inside the range.
            ref readonly UberKey nextKey = ref sortedKeys[revert ? ranking - 1 : ranking + 1];
            if (nextKey.features != currentKey.features ||
                nextKey.primitive != currentKey.primitive ||
                nextKey.textures != currentKey.textures)
            {
              batch = true;
            }
            else
            {
              ++instanceCount;
            }
          }
        }
        else
        {
          batch = true;
        }

        if (batch)
        {
          // Batch-local position of the closing key; the instance loops below reach the run's
          // other members from it.
          Renderer.instances[instancedBatchCount].keyIndex = ranking - beginKey;
          Renderer.instances[instancedBatchCount].key = currentKey;
          Renderer.instances[instancedBatchCount].count = instanceCount;

          instancedBatchCount = instancedBatchCount + 1;

          // Counts batches, not keys, for the Unique statistic.
          ++uniqueCount;

          batch = false;
          instanceCount = 1;
        }
      }

      GraphicsDevice graphicsDevice = InfiniteRunwayGame.Instance.GraphicsDevice;
      currentInstanceCount = 0;
      // One effect setup check and one draw per batch, in the order the batches were closed.
      for (int iib = 0; iib < instancedBatchCount; ++iib)
      {
        int instanceCount2 = Renderer.instances[iib].count;
        UberKey key = Renderer.instances[iib].key;
        int index = key.index;
        ref readonly UberCall call = ref calls[index];
        UberEffectMaterial material = Renderer.materials[call.MaterialIndex];

        UberEffect effect = GraphicsResource.GetResourceFromHandle<UberEffect>(call.UberEffectHandle);

        long features = key.features;
        // Reconfigures only when the effect, feature key, instance count or non-uniform-scale flag
        // changes. The count matters because it sets the Instanced feature, so even a change from
        // 2 to 3 instances resets state.
        if (currentEffect != effect || currentFeatures != features || currentInstanceCount != instanceCount2 || currentScale != call.NonUniformScale)
        {
          // After reconfiguration every cached value is reset so each texture and uniform below is
          // sent again. The Layer feature is forced to 0 after loading the key, so
          // atmosphere.Apply gets the key without the call's layer.
          graphicsDevice.Textures.Clear();
          effect.Features.SetKey(features);
          effect.Features.Instanced = instanceCount2 > 1;
          effect.Features.NonUniformScale = call.NonUniformScale != 0;
          effect.Features.Layer = 0;

          atmosphere.Apply(shadingProj, effect, effect.Features.Key.Data);

          currentAlbedo = default;
          currentEmissive = default;
          currentNormal = default;
          currentGlossOcclusionMetal = default;
          currentAlbedoColor = default;
          currentEmissiveColor = default;
          currentAerial = default;
          currentAttenuation = default;
          currentReflectanceFactor = default;
          currentGlossOcclusionMetalFactor = default;
          currentTextureScale = Vector2.Zero;
          currentTextureOffset = Vector2.One;
          currentUpX = 0;
          currentUpY = 0;
          currentUpZ = 0;
          currentHeight = 0;
          currentGround = Vector3.Zero;
          currentScale = 0;

          effect.environmentTexture.Set(environmentCubemap, Renderer.BilinearClamp);
          effect.depthTexture.Set(depthTexture, Renderer.NearestClampNoMipmap);
          effect.viewProjection.SetF(ref shadingData.RenderProj.cameraSpaceViewProjectionF);

          currentEffect = effect;
          currentFeatures = features;
          currentInstanceCount = instanceCount2;
        }

        // Recorded for every batch, so the scale comparison above looks at the previous batch.
        currentScale = call.NonUniformScale;

        // Wrap or clamp follows the material's wrap flag; Pavement drawn while the
        // airport-markings stencil state is bound switches to trilinear filtering.
        SamplerState sampler = material.wrap != 0 ? Renderer.BilinearAnisotropic2Wrap : Renderer.BilinearAnisotropic2Clamp;
        if (type == Renderer.Type.Pavement && graphicsDevice.DepthStencilState == shadingData.ReadStencilAirportMarkingsInside)
        {
          sampler = material.wrap != 0 ? Renderer.TrilinearWrap : Renderer.TrilinearClamp;
        }

        // Each texture handle and uniform is compared with the last value sent and set only when
        // it differs, so consecutive batches sharing a material send almost nothing.
        GraphicsResourceHandle albedo = material.Albedo;
        if (!albedo.Equals(currentAlbedo))
        {
          effect.albedoTexture.SetHandle(albedo, sampler);
          currentAlbedo = albedo;
        }

        GraphicsResourceHandle emissive = material.Emissive;
        if (!emissive.Equals(currentEmissive))
        {
          effect.emissiveTexture.SetHandle(emissive, sampler);
          currentEmissive = emissive;
        }

        GraphicsResourceHandle normal = material.Normal;
        if (!normal.Equals(currentNormal))
        {
          effect.normalTexture.SetHandle(normal, sampler);
          currentNormal = normal;
        }

        GraphicsResourceHandle glossOcclusionMetal = material.GlossOcclusionMetal;
        if (!glossOcclusionMetal.Equals(currentGlossOcclusionMetal))
        {
          effect.glossOcclusionMetalTexture.SetHandle(glossOcclusionMetal, sampler);
          currentGlossOcclusionMetal = glossOcclusionMetal;
        }

        Vector4 albedoColor = material.AlbedoColor;
        if (albedoColor.X != currentAlbedoColor.X ||
            albedoColor.Y != currentAlbedoColor.Y ||
            albedoColor.Z != currentAlbedoColor.Z ||
            albedoColor.W != currentAlbedoColor.W)
        {
          effect.albedoColor.SetF(ref albedoColor);
          currentAlbedoColor = albedoColor;
        }

        Vector4 emissiveColor = material.EmissiveColor;
        // A zero emissive color is replaced by Renderer.DefaultEmissiveColor before the change
        // check.
        if (emissiveColor == Vector4.Zero)
          emissiveColor = Renderer.DefaultEmissiveColor;

        if (emissiveColor.X != currentEmissiveColor.X ||
            emissiveColor.Y != currentEmissiveColor.Y ||
            emissiveColor.Z != currentEmissiveColor.Z ||
            emissiveColor.W != currentEmissiveColor.W)
        {
          effect.emissiveColor.SetF(ref emissiveColor);
          currentEmissiveColor = emissiveColor;
        }

        // Terrain and Pavement use the terrain reflectance mapping whatever the quality; other
        // types use the low or high mapping by rendering quality.
        Vector4 reflectanceFactor;
        if (type == Renderer.Type.Terrain || type == Renderer.Type.Pavement)
        {
          Renderer.TerrainReflectanceFactor(ref material.ReflectanceFactor, out reflectanceFactor);
        }
        else if (renderingQuality == RenderingQuality.Low)
        {
          Renderer.ReflectanceFactorLow(ref material.ReflectanceFactor, out reflectanceFactor);
        }
        else
        {
          Renderer.ReflectanceFactorHigh(ref material.ReflectanceFactor, out reflectanceFactor);
        }

        if (reflectanceFactor.X != currentReflectanceFactor.X ||
            reflectanceFactor.Y != currentReflectanceFactor.Y ||
            reflectanceFactor.Z != currentReflectanceFactor.Z ||
            reflectanceFactor.W != currentReflectanceFactor.W)
        {
          effect.reflectanceFactor.SetF(ref reflectanceFactor);
          currentReflectanceFactor = reflectanceFactor;
        }

        Vector4 glossOcclusionMetalFactor = material.GlossOcclusionMetalFactor;
        // X becomes 2 to the power glossyness times gloss, Y keeps the raw gloss, W holds the
        // quality exponent and Z keeps the material's value. With glossyness 10 and gloss 0.5, X =
        // 2^5 = 32.
        float glossyness = Renderer.GlossExponents[(int)renderingQuality];
        float gloss = glossOcclusionMetalFactor.X;

        glossOcclusionMetalFactor.X = (float)Math.Pow(2.0, glossyness * gloss);
        glossOcclusionMetalFactor.Y = gloss;
        glossOcclusionMetalFactor.W = glossyness;

        if (glossOcclusionMetalFactor.X != currentGlossOcclusionMetalFactor.X ||
            glossOcclusionMetalFactor.Y != currentGlossOcclusionMetalFactor.Y ||
            glossOcclusionMetalFactor.Z != currentGlossOcclusionMetalFactor.Z ||
            glossOcclusionMetalFactor.W != currentGlossOcclusionMetalFactor.W)
        {
          effect.glossMetal.SetF(ref glossOcclusionMetalFactor);
          currentGlossOcclusionMetalFactor = glossOcclusionMetalFactor;
        }

        // A zero scale is treated as one, so a material without a scale samples its textures
        // unscaled.
        Vector2 textureScale = material.TextureScale == Vector2.Zero ? Vector2.One : material.TextureScale;
        if (textureScale.X != currentTextureScale.X || textureScale.Y != currentTextureScale.Y)
        {
          effect.textureScale.SetF(ref textureScale);
          currentTextureScale = textureScale;
        }

        Vector2 textureOffset = material.TextureOffset;
        if (textureOffset.X != currentTextureOffset.X || textureOffset.Y != currentTextureOffset.Y)
        {
          effect.textureOffset.SetF(ref textureOffset);
          currentTextureOffset = textureOffset;
        }

        // Sent for every batch, without the change check used for the other uniforms.
        effect.environmentMipCount.Set4F(environmentMipCount);

        // Single draws take their per-object data as uniforms from the batch-local arrays at the
        // batch's keyIndex; instanced draws carry it in the per-instance buffer instead.
        if (instanceCount2 == 1)
        {
          int index2 = Renderer.instances[iib].keyIndex;
          ref Renderer.AtmosphereUniform value = ref atmosphereUniforms[index2];

          Vector3 aerial = value.aerial;
          if (aerial.X != currentAerial.X || aerial.Y != currentAerial.Y || aerial.Z != currentAerial.Z)
          {
            effect.aerial.SetF(ref aerial);
            currentAerial = aerial;
          }

          Vector4 attenuation = value.attenuation;
          if (attenuation.X != currentAttenuation.X ||
              attenuation.Y != currentAttenuation.Y ||
              attenuation.Z != currentAttenuation.Z ||
              attenuation.W != currentAttenuation.W)
          {
            effect.attenuation.SetF(ref attenuation);
            currentAttenuation = attenuation;
          }

          Vector3 ground = sortedGroundVectors[index2];
          if (ground.X != currentGround.X || ground.Y != currentGround.Y || ground.Z != currentGround.Z)
          {
            effect.ground.SetF(ref ground);
            currentGround = ground;
          }

          float newUpX = sortedUpVectors[index2].X;
          float newUpY = sortedUpVectors[index2].Y;
          float newUpZ = sortedUpVectors[index2].Z;
          // Same height formula as the instance data below: a position length of 6,372,000 gives
          // 1.0.
          float newHeight = (float)((sortedDistances[index2] * 0.001) - 6371.0);
          if (newUpX != currentUpX || newUpY != currentUpY || newUpZ != currentUpZ || newHeight != currentHeight)
          {
            effect.up_Height.SetF(newUpX, newUpY, newUpZ, newHeight);

            currentUpX = newUpX;
            currentUpY = newUpY;
            currentUpZ = newUpZ;
            currentHeight = newHeight;
          }

          // Set for every single draw, without a change check.
          effect.world.SetF(ref sortedMeshToWorldMatrices[index2]);

          // Non-uniform scale needs the inverse transpose of the world matrix for normals; uniform
          // scale skips it.
          if (call.NonUniformScale == 1)
          {
            Matrix.Invert(ref sortedMeshToWorldMatrices[index2], out Matrix worldInvertedTransposed);
            Matrix.Transpose(ref worldInvertedTransposed, out worldInvertedTransposed);
            effect.worldInverseTranspose.SetF(ref worldInvertedTransposed);
          }
        }

        // Commits the effect's pending parameters before the draw call.
        effect.Apply(graphicsDevice);

        if (call.BufferType == BufferType.DriverBuffer)
        {
          // Driver-buffer calls without both a valid vertex and index buffer are skipped without
          // drawing.
          if (call.VertexBufferHandle.IsValidResourceHandle() && call.IndexBufferHandle.IsValidResourceHandle())
          {
            VertexBuffer vertexBuffer = GraphicsResource.GetResourceFromHandle<VertexBuffer>(call.VertexBufferHandle);
            IndexBuffer indexBuffer = GraphicsResource.GetResourceFromHandle<IndexBuffer>(call.IndexBufferHandle);
            graphicsDevice.SetVertexBuffer(vertexBuffer);
            graphicsDevice.Indices = indexBuffer;

            if (instanceCount2 > 1)
            {
              DynamicVertexBuffer instanceBatchArray;
              VertexDeclaration instanceVertexDeclaration;

              // Opaque and Pavement instances carry world and attenuation only; every other type
              // also carries up vector, height, ground vector and aerial, matching the uniforms a
              // single draw sets.
              if (type == Renderer.Type.Opaque || type == Renderer.Type.Pavement)
              {
                if (call.NonUniformScale == 1)
                {
                  // The pool's GetBuffer gives the dynamic buffer for this frame and the instance
                  // vertex declaration used in the draw below; SetData with Discard then replaces
                  // its earlier content.
                  instanceBatchArray = Renderer.opaqueNonUniformScaleInstanceBufferPool.GetBuffer(graphicsDevice, instanceCount2, vertexBuffer.VertexDeclaration, out instanceVertexDeclaration, currentFrame);

                  int batchedKeyIndex;
                  for (int instanceIndex = 0; instanceIndex < instanceCount2; ++instanceIndex)
                  {
                    // Walks the run that ended at keyIndex: a run of 3 closed at keyIndex 7 gives
                    // instanceIndex 0, 1, 2 reading batch-local entries 5, 6 and 7.
                    batchedKeyIndex = Renderer.instances[iib].keyIndex + (instanceIndex - instanceCount2 + 1);

                    ref Renderer.OpaqueNonUniformScaleInstanceData instance = ref Renderer.opaqueNonUniformScaleInstanceData[instanceIndex];
                    ref Matrix world = ref sortedMeshToWorldMatrices[batchedKeyIndex];
                    ref Renderer.AtmosphereUniform atm = ref atmosphereUniforms[batchedKeyIndex];

                    // Packs the first three columns of the world matrix, twelve floats, into three
                    // Vector4s; the fourth column (M14, M24, M34, M44) is not sent.
                    instance.world0.X = world.M11;
                    instance.world0.Y = world.M12;
                    instance.world0.Z = world.M13;
                    instance.world0.W = world.M21;

                    instance.world1.X = world.M22;
                    instance.world1.Y = world.M23;
                    instance.world1.Z = world.M31;
                    instance.world1.W = world.M32;

                    instance.world2.X = world.M33;
                    instance.world2.Y = world.M41;
                    instance.world2.Z = world.M42;
                    instance.world2.W = world.M43;

                    Matrix worldInvertedTransposed;
                    Matrix.Invert(ref world, out worldInvertedTransposed);

                    // Reads the inverse column by column into rows, which writes its transpose
                    // without a separate Transpose call; only the 3x3 part is kept.
                    instance.worldInverseTranspose0.X = worldInvertedTransposed.M11;
                    instance.worldInverseTranspose0.Y = worldInvertedTransposed.M21;
                    instance.worldInverseTranspose0.Z = worldInvertedTransposed.M31;

                    instance.worldInverseTranspose1.X = worldInvertedTransposed.M12;
                    instance.worldInverseTranspose1.Y = worldInvertedTransposed.M22;
                    instance.worldInverseTranspose1.Z = worldInvertedTransposed.M32;

                    instance.worldInverseTranspose2.X = worldInvertedTransposed.M13;
                    instance.worldInverseTranspose2.Y = worldInvertedTransposed.M23;
                    instance.worldInverseTranspose2.Z = worldInvertedTransposed.M33;

                    instance.attenuation = atm.attenuation;
                  }

                  instanceBatchArray.SetData(Renderer.opaqueNonUniformScaleInstanceData, 0, instanceCount2, SetDataOptions.Discard);
                }
                else
                {
                  instanceBatchArray = Renderer.opaqueInstanceBufferPool.GetBuffer(graphicsDevice, instanceCount2, vertexBuffer.VertexDeclaration, out instanceVertexDeclaration, currentFrame);

                  int batchedKeyIndex;
                  for (int instanceIndex = 0; instanceIndex < instanceCount2; ++instanceIndex)
                  {
                    batchedKeyIndex = Renderer.instances[iib].keyIndex + (instanceIndex - instanceCount2 + 1);

                    ref Renderer.OpaqueInstanceData instance = ref Renderer.opaqueInstanceData[instanceIndex];
                    ref Matrix world = ref sortedMeshToWorldMatrices[batchedKeyIndex];
                    ref Renderer.AtmosphereUniform atm = ref atmosphereUniforms[batchedKeyIndex];

                    instance.world0.X = world.M11;
                    instance.world0.Y = world.M12;
                    instance.world0.Z = world.M13;
                    instance.world0.W = world.M21;

                    instance.world1.X = world.M22;
                    instance.world1.Y = world.M23;
                    instance.world1.Z = world.M31;
                    instance.world1.W = world.M32;

                    instance.world2.X = world.M33;
                    instance.world2.Y = world.M41;
                    instance.world2.Z = world.M42;
                    instance.world2.W = world.M43;

                    instance.attenuation = atm.attenuation;
                  }

                  instanceBatchArray.SetData(Renderer.opaqueInstanceData, 0, instanceCount2, SetDataOptions.Discard);
                }
              }
              else
              {
                if (call.NonUniformScale == 1)
                {
                  instanceBatchArray = Renderer.transparentNonUniformScaleInstanceBufferPool.GetBuffer(graphicsDevice, instanceCount2, vertexBuffer.VertexDeclaration, out instanceVertexDeclaration, currentFrame);

                  int batchedKeyIndex;
                  for (int instanceIndex = 0; instanceIndex < instanceCount2; ++instanceIndex)
                  {
                    batchedKeyIndex = Renderer.instances[iib].keyIndex + (instanceIndex - instanceCount2 + 1);

                    ref Renderer.TransparentNonUniformScaleInstanceData instance = ref Renderer.transparentNonUniformScaleInstanceData[instanceIndex];
                    ref Matrix world = ref sortedMeshToWorldMatrices[batchedKeyIndex];
                    ref Vector3 upBuffer = ref sortedGroundVectors[batchedKeyIndex];
                    ref Vector3 up = ref sortedUpVectors[batchedKeyIndex];
                    float height = (float)((sortedDistances[batchedKeyIndex] * 0.001) - 6371.0);
                    ref Renderer.AtmosphereUniform atm = ref atmosphereUniforms[batchedKeyIndex];

                    instance.world0.X = world.M11;
                    instance.world0.Y = world.M12;
                    instance.world0.Z = world.M13;
                    instance.world0.W = world.M21;

                    instance.world1.X = world.M22;
                    instance.world1.Y = world.M23;
                    instance.world1.Z = world.M31;
                    instance.world1.W = world.M32;

                    instance.world2.X = world.M33;
                    instance.world2.Y = world.M41;
                    instance.world2.Z = world.M42;
                    instance.world2.W = world.M43;

                    instance.attenuation = atm.attenuation;
                    instance.upHeight.X = up.X;
                    instance.upHeight.Y = up.Y;
                    instance.upHeight.Z = up.Z;
                    instance.upHeight.W = height;
                    instance.ground = upBuffer;
                    instance.aerial = atm.aerial;

                    Matrix worldInvertedTransposed;
                    Matrix.Invert(ref world, out worldInvertedTransposed);

                    instance.worldInverseTranspose0.X = worldInvertedTransposed.M11;
                    instance.worldInverseTranspose0.Y = worldInvertedTransposed.M21;
                    instance.worldInverseTranspose0.Z = worldInvertedTransposed.M31;

                    instance.worldInverseTranspose1.X = worldInvertedTransposed.M12;
                    instance.worldInverseTranspose1.Y = worldInvertedTransposed.M22;
                    instance.worldInverseTranspose1.Z = worldInvertedTransposed.M32;

                    instance.worldInverseTranspose2.X = worldInvertedTransposed.M13;
                    instance.worldInverseTranspose2.Y = worldInvertedTransposed.M23;
                    instance.worldInverseTranspose2.Z = worldInvertedTransposed.M33;
                  }

                  instanceBatchArray.SetData(Renderer.transparentNonUniformScaleInstanceData, 0, instanceCount2, SetDataOptions.Discard);
                }
                else
                {
                  instanceBatchArray = Renderer.transparentInstanceBufferPool.GetBuffer(graphicsDevice, instanceCount2, vertexBuffer.VertexDeclaration, out instanceVertexDeclaration, currentFrame);

                  int batchedKeyIndex;
                  for (int instanceIndex = 0; instanceIndex < instanceCount2; ++instanceIndex)
                  {
                    batchedKeyIndex = Renderer.instances[iib].keyIndex + (instanceIndex - instanceCount2 + 1);

                    ref Renderer.TransparentInstanceData instance = ref Renderer.transparentInstanceData[instanceIndex];
                    ref Matrix world = ref sortedMeshToWorldMatrices[batchedKeyIndex];
                    ref Vector3 upBuffer = ref sortedGroundVectors[batchedKeyIndex];
                    ref Vector3 up = ref sortedUpVectors[batchedKeyIndex];
                    float height = (float)((sortedDistances[batchedKeyIndex] * 0.001) - 6371.0);
                    ref Renderer.AtmosphereUniform atm = ref atmosphereUniforms[batchedKeyIndex];

                    instance.world0.X = world.M11;
                    instance.world0.Y = world.M12;
                    instance.world0.Z = world.M13;
                    instance.world0.W = world.M21;

                    instance.world1.X = world.M22;
                    instance.world1.Y = world.M23;
                    instance.world1.Z = world.M31;
                    instance.world1.W = world.M32;

                    instance.world2.X = world.M33;
                    instance.world2.Y = world.M41;
                    instance.world2.Z = world.M42;
                    instance.world2.W = world.M43;

                    instance.attenuation = atm.attenuation;
                    instance.upHeight.X = up.X;
                    instance.upHeight.Y = up.Y;
                    instance.upHeight.Z = up.Z;
                    instance.upHeight.W = height;
                    instance.ground = upBuffer;
                    instance.aerial = atm.aerial;
                  }

                  instanceBatchArray.SetData(Renderer.transparentInstanceData, 0, instanceCount2, SetDataOptions.Discard);
                }
              }

              // Draws the mesh's triangle list once per instance, reading per-instance data from
              // the buffer just filled at its vertex stride.
              graphicsDevice.DrawIndexedPrimitivesInstanced(
                  PrimitiveType.TriangleList,
                  call.VertexOffset,
                  0,
                  call.VertexCount,
                  call.StartIndex,
                  call.PrimitiveCount,
                  instanceCount2,
                  instanceBatchArray,
                  instanceVertexDeclaration,
                  instanceBatchArray.VertexDeclaration.VertexStride);
            }
            else
            {
              // VertexOffset is the base vertex added to every index; StartIndex and
              // PrimitiveCount pick the triangle range.
              graphicsDevice.DrawIndexedPrimitives(
                  PrimitiveType.TriangleList,
                  call.VertexOffset,
                  0,
                  call.VertexCount,
                  call.StartIndex,
                  call.PrimitiveCount);
            }
          }
        }
        else // UserBuffer
        {
          // User-buffer calls keep geometry in managed arrays looked up by handle; they are pinned
          // so their addresses can be passed to the device, and taking element 0's address needs
          // each array to be non-empty.
          VertexPositionNormalColorTexture[] vertices = Renderer.GetUserVertices(call.VertexBufferHandle);
          int[] indices = Renderer.GetUserIndices(call.IndexBufferHandle);
          unsafe
          {
            fixed (float* pinnedVertex = &vertices[0].Position.X)
            {
              fixed (int* pinnedIndex = &indices[0])
              {
                // Indices are 32-bit, and the batch is drawn once, non-instanced, with the
                // position-normal-color-texture layout.
                graphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalColorTexture>(
                    type: PrimitiveType.TriangleList,
                    vertexData: (IntPtr)pinnedVertex,
                    vertexOffset: call.VertexOffset,
                    numVertices: call.VertexCount,
                    indexType: IndexElementSize.ThirtyTwoBits,
                    indexData: (IntPtr)pinnedIndex,
                    indexOffset: 0,
                    primitiveCount: call.PrimitiveCount,
                    vertexDeclaration: VertexPositionNormalColorTexture.VertexDeclaration);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Per-slot output of Cull: coverage in NDC units, the smallest corner w as Distance, and
    /// whether any part of the box can be inside the tested planes.
    /// </summary>
    internal struct CullResult
    {
      public float CoverageWidth;
      public float CoverageHeight;
      public float Distance;
      public bool Visible;
    }
  }
}
