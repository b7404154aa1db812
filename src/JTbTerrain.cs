/*
 * Builds a 2D terrain mesh from a closed loop of control points in Vertices. Rebuild can first
 * densify the loop along a Catmull-Rom spline, then triangulates the fill, tiles its UVs from the
 * skin texture and tints it with the color. When the selected skin has outlines and an outline
 * atlas, BuildOutline adds textured strips along edges whose normals face each outline's
 * direction, and fill and outline become two submeshes matched to the two materials set by
 * UpdateMaterials. An extruded MeshCollider wall can be generated from the same points. The color
 * and skin setters call Rebuild, so their changes show at once; SmothedVertices is scratch state
 * that SmoothInterpolate fills during Rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mathf = UnityEngine.Mathf;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class JTbTerrain : MonoBehaviour
{
    private const int ActualVersion = 1;

    /// <summary>
    /// One side of the polygon, from a vertex to the next one (wrapping), with a unit normal whose
    /// side is chosen by winding in GetNormal.
    /// </summary>
    private struct Edge
    {
        public Vector2 StartPosition;
        public Vector2 EndPosition;
        public Vector2 Normal;
        public float Length;
    }

    /// <summary>
    /// A point on an outline strip's center line; BuildOutline expands each one into a top and a
    /// bottom mesh vertex, offset by half the thickness along Normal.
    /// </summary>
    private struct Vertex
    {
        public Vector2 Position;

        /// <summary>
        /// Horizontal position inside Segment's texture rect, 0 at its left edge and 1 at its
        /// right.
        /// </summary>
        public float TextureCoordX;
        public Vector2 Normal;
        /// <summary>
        /// When true, a quad joins this vertex's pair to the next Vertex in the list; false ends a
        /// strip piece, so the next vertex starts a new one.
        /// </summary>
        public bool LinkToNext;
        /// <summary>
        /// The atlas segment (main or a cap) whose texture rect this vertex samples.
        /// </summary>
        public JTbSkinCollection.Outline.Segment Segment;
    }

    /// <summary>
    /// The vertices for one run of edges; Length is the summed center-line distance of its main
    /// vertices, used to fit a whole number of texture tiles.
    /// </summary>
    private struct VertexSequence
    {
        public List<Vertex> Vertices;
        public float Length;
    }
    public enum ColliderOption
    {
        None,
        Collider_3D,
        Collider_2D,
    }

    [SerializeField] private int _version = ActualVersion;

    [SerializeField] private int _skinIndex;

    [SerializeField] private JTbSkinCollection _collection;

    [SerializeField] private Color _color = Color.white;

    [SerializeField] private ColliderOption _colliderType;

    /// <summary>
    /// Cached collider, read through Collider3D, which creates it on demand.
    /// </summary>
    [SerializeField] private MeshCollider _collider3D;

    /// <summary>
    /// Z offset of the collider's front face; ColliderWidth is the extra depth added to reach its
    /// back face.
    /// </summary>
    public float ColliderOffset;
    public float ColliderWidth = 1f;

    public bool Smooth = true;

    /// <summary>
    /// Larger values give more subdivision: SmoothInterpolate stops once its error falls below (101
    /// - Smoothness) * 0.05, which is 1.55 at the default 70.
    /// </summary>
    public float Smoothness = 70;

    public List<Vector2> Vertices = new List<Vector2>();

    /// <summary>
    /// Cleared and refilled by every smoothed Rebuild and not saved with the object.
    /// </summary>
    [System.NonSerialized]
    public List<Vector2> SmothedVertices = new List<Vector2>();

    public int CurrentVertex;

    public JTbSkinCollection Collection
    {
        get
        {
            return _collection;
        }
        private set
        {
            _collection = value;
        }
    }

    public Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            // Equal values return early to avoid a full mesh rebuild; any real change rebuilds so
            // the vertex colors update.
            if (_color == value)
            {
                return;
            }
            _color = value;
            Rebuild();
        }
    }

    public ColliderOption ColliderType
    {
        get
        {
            return _colliderType;
        }
        set
        {
            if (_colliderType == value)
            {
                return;
            }
            // Only leaving the 3D option needs teardown here, which destroys the MeshCollider
            // component; the new type shapes geometry only at the next Rebuild.
            switch (_colliderType)
            {
                case ColliderOption.Collider_3D:
                    Destroy(Collider3D);
                    break;
            }
            _colliderType = value;
        }
    }

    public MeshCollider Collider3D
    {
        get
        {
            // Unity's bool test treats a destroyed component as missing, so a fresh MeshCollider
            // is added on first use or after removal.
            if (!_collider3D)
            {
                _collider3D = gameObject.AddComponent<MeshCollider>();
            }
            return _collider3D;
        }
    }

    public int SkinIndex
    {
        get
        {
            // Without a collection there is no valid skin, and -1 signals that.
            if (!Collection)
            {
                return -1;
            }
            // The stored index is clamped into the current skin list on every read and written
            // back, so a shrunk collection or an out-of-range setter value yields the nearest
            // valid skin.
            _skinIndex = Mathf.Clamp(_skinIndex, 0, Collection.Skins.Count - 1);
            return _skinIndex;
        }
        set
        {
            if (value == _skinIndex)
            {
                return;
            }
            _skinIndex = value;
            UpdateMaterials();
            Rebuild();
        }
    }

    public void SetSkin(int skinIndex)
    {
        SkinIndex = skinIndex;
    }

    public bool SetSkin(string skinName)
    {
        var skinIndex = -1;
        // On a failed lookup the current skin is kept and an error is logged; the result is true
        // when the lookup left an index other than -1.
        if (Collection.GetSkinIndex(skinName, ref skinIndex))
        {
            SkinIndex = skinIndex;
        }
        else
        {
            Debug.LogError("SetSkin - Skin not found in collection: " + skinName);
        }
        return (skinIndex != -1);
    }

    public void SetSkin(JTbSkinCollection newCollection, int skinIndex)
    {
        if (Collection != newCollection)
        {
            Collection = newCollection;
            // Resetting to -1 makes the SkinIndex setter see a change even when the new collection
            // uses the same index number, so materials and mesh are rebuilt for the new
            // collection.
            _skinIndex = -1;

        }
        SkinIndex = skinIndex;
    }

    public bool SetSkin(JTbSkinCollection newCollection, string skinName)
    {
        var skinIndex = -1;
        // A null collection is handled like a missing name: nothing changes and an error is
        // logged.
        if (newCollection && newCollection.GetSkinIndex(skinName, ref skinIndex))
        {
            SetSkin(newCollection, skinIndex);
        }
        else
        {
            Debug.LogError("SetSkin - Skin not found in collection: " + skinName);
        }
        return (skinIndex != -1);
    }

    /// <summary>
    /// Wraps indices around the closed loop: -1 maps to the last point and Count to the first. It
    /// handles indices from -Count upward, and an empty list makes the integer modulo divide by
    /// zero.
    /// </summary>
    public Vector2 this[int index]
    {
        set { Vertices[(index + Vertices.Count) % Vertices.Count] = value; }
        get { return Vertices[(index + Vertices.Count) % Vertices.Count]; }
    }

    /// <summary>
    /// Plane through the object's origin, facing along its forward axis.
    /// </summary>
    public Plane Plane
    {
        get { return new Plane(transform.forward, transform.position); }
    }

    /// <summary>
    /// Returns false when the ray misses the plane by running parallel to it or pointing away;
    /// otherwise pos is the world-space hit point with z dropped.
    /// </summary>
    public bool RaycastToPlane(Ray value, out Vector2 pos)
    {
        pos = Vector2.zero;
        var distance = 0f;
        if (Plane.Raycast(value, out distance) == false) return false;

        pos = value.GetPoint(distance);

        return true;
    }

    /// <summary>
    /// Perpendicular distance from point to the infinite line through a along dir: the point is
    /// projected onto the line, then the gap is measured. Example: a=(0,0), dir=(2,0), point=(1,3)
    /// projects to (1,0), giving 3.
    /// </summary>
    static float GetLineProjectionLength(Vector2 a, Vector2 dir, Vector2 point)
    {
        float dist = Vector2.Dot(point - a, dir) / dir.SqrMagnitude();
        Vector2 proj = a + dist * dir;

        return Vector2.Distance(point, proj);
    }

    /// <summary>
    /// Turns the edge direction a quarter turn, (x,y) to (y,-x), and flips it for the other
    /// winding, so every edge normal points to the same side of the polygon whichever way the loop
    /// runs.
    /// </summary>
    static Vector3 GetNormal(Vector3 dir, bool clockWise)
    {
        var normal = new Vector3(dir.y, -dir.x).normalized;
        if (!clockWise)
        {
            normal *= -1f;
        }
        return normal;
    }

    Vector3 GetTextureScale(Texture texture)
    {
        return GetTextureScale(texture.width, texture.height);
    }

    /// <summary>
    /// Segment rects are in normalized atlas coordinates, so they are scaled by the atlas size to
    /// get pixels; a null segment gives a zero scale.
    /// </summary>
    Vector3 GetTextureScale(Texture atlasTexture, JTbSkinCollection.Outline.Segment segment)
    {
        return segment == null ? Vector3.zero : GetTextureScale(segment.TextureRect.width * atlasTexture.width, segment.TextureRect.height * atlasTexture.height);
    }

    /// <summary>
    /// Converts a texture's pixel size into UV repeats per world unit so it shows at screen-pixel
    /// scale, with ScreenHeight / (2 * CameraOrthoSize) pixels per unit. Example: ScreenHeight 768,
    /// ortho size 5 and a 256x128 texture give y = 76.8 / 128 = 0.6 and x = 0.3.
    /// </summary>
    Vector3 GetTextureScale(float width, float height)
    {
        var actualMapSize = (Collection.ScreenHeight / height) / (Collection.CameraOrthoSize * 2.0f);
        return new Vector3(height / width * actualMapSize, actualMapSize, 0);
    }

    /// <summary>
    /// Evaluates the Catmull-Rom spline between this[index] and this[index + 1] at x from 0 to 1,
    /// with this[index - 1] and this[index + 2] as outer control points that the indexer wraps
    /// around the loop; tangent is the derivative of pos by x.
    /// </summary>
    void Interpolate(int index, float x, out Vector2 pos, out Vector2 tangent)
    {
        pos = this[index] + .5f * x * (this[index + 1] - this[index - 1] + x * (2f * this[index - 1] - 5f * this[index] + 4f * this[index + 1] - this[index + 2] + x * (3f * (this[index] - this[index + 1]) + this[index + 2] - this[index - 1])));
        tangent = -(3f * x * x * (this[index - 1] - 3f * this[index] + 3f * this[index + 1] - this[index + 2]) - 2f * x * (2f * this[index - 1] - 5f * this[index] + 4f * this[index + 1] - this[index + 2]) + this[index - 1] - this[index + 1]) * .5f;
    }

    /// <summary>
    /// Recursive subdivision of one spline span: the point at x is measured against the chord from
    /// left to right by the angle between chord and tangent, plus 100 times its distance from the
    /// chord divided by the whole edge length len.
    /// </summary>
    public bool SmoothInterpolate(int index, Vector2 left, Vector2 right, float len, float x, float dist)
    {
        Vector2 pos;
        Vector2 tangent;

        Interpolate(index, x, out pos, out tangent);

        var lineDir = right - left;
        // Stops without adding a point when the error is under the Smoothness threshold or the
        // step is under 0.01. Starting from x 0.5 and dist 0.5, steps halve down to 0.015625
        // before the cutoff, so one span gains at most 63 points.
        if (Vector2.Angle(lineDir, tangent) + 100f * GetLineProjectionLength(left, lineDir, pos) / len < (101 - Smoothness) * 0.05f || dist < 0.01f)
        {
            return false;
        }

        dist *= .5f;

        // Left half first, then this point, then right half, so points reach SmothedVertices in
        // increasing x order along the span.
        SmoothInterpolate(index, left, pos, len, x - dist, dist);
        SmothedVertices.Add(pos);
        SmoothInterpolate(index, pos, right, len, x + dist, dist);

        return true;
    }

    /// <summary>
    /// For each skin outline, finds runs of edges whose normals face its Direction, turns each run
    /// into a strip of center-line vertices with optional end caps, splits the strip so the main
    /// texture tiles a whole number of times, and emits a quad for each linked vertex.
    /// </summary>
    Mesh BuildOutline(IList<Vector3> meshVertecies, bool clockwise, JTbSkinCollection.Skin skin)
    {
        // Edges wrap, so the last edge runs from the last vertex back to the first.
        var edges = new Edge[meshVertecies.Count];

        for (int i = 0; i < meshVertecies.Count; i++)
        {
            var pos = meshVertecies[i];
            var pos2 = meshVertecies[(i + 1) % meshVertecies.Count];
            var dir = pos2 - pos;
            var normal = GetNormal(dir, clockwise);
            edges[i] = new Edge()
            {
                Normal = normal,
                Length = dir.magnitude,
                StartPosition = pos,
                EndPosition = pos2,
            };
        }

        var vertecies = new List<Vector3>((meshVertecies.Count + 1) * 2);
        var uv = new List<Vector2>(vertecies.Capacity);
        var triangles = new List<int>(meshVertecies.Count * 2 * 3);
        var vertexSequences = new List<VertexSequence>();
        var sequences = new List<List<int>>();

        // Outlines go from last to first, so the first outline's geometry is appended last to the
        // buffers.
        for (int j = skin.Outlines.Count - 1; j >= 0; --j)
        {
            var outline = skin.Outlines[j];
            var outlineSegment = outline.MainSegment;
            var leftCapSegment = outline.LeftCapSegment;
            var rightCapSegment = outline.RightCapSegment;

            if (outlineSegment == null) continue;

            // The main y scale sets the strip thickness, 1 / mainScale.y, which is also the
            // minimum length for keeping a run and for a gap to split one.
            var mainScale = GetTextureScale(skin.OutlineAtlasTexture, outlineSegment);
            var leftCapScale = GetTextureScale(skin.OutlineAtlasTexture, leftCapSegment);
            var rightCapScale = GetTextureScale(skin.OutlineAtlasTexture, rightCapSegment);

            var usesFirstEdge = false;
            var usesLastEdge = false;
            sequences.Clear();
            var gapLength = 0f;
            var currentLength = 0f;
            var currentRuns = new List<int>();
            for (int i = 0; i < edges.Length; i++)
            {
                var edge = edges[i % edges.Length];
                // An edge qualifies when its normal lies within Variation degrees of the outline's
                // Direction.
                var valid = Vector2.Angle(outline.Direction, edge.Normal) < outline.Variation;

                if (valid)
                {
                    // A qualifying edge after a gap bridges it: the skipped edges join the run, so
                    // a short gap does not break the strip.
                    if (gapLength > 0)
                    {
                        gapLength = 0;
                        if (currentRuns.Count > 0)
                        {
                            for (var j1 = currentRuns[currentRuns.Count - 1] + 1; j1 < i; j1++)
                            {
                                currentRuns.Add(j1);
                                currentLength += edges[j1].Length;
                            }
                        }
                    }
                    currentLength += edge.Length;
                    currentRuns.Add(i);
                }
                else
                {
                    gapLength += edge.Length;
                    // A run shorter than one strip thickness is dropped when it meets a
                    // non-qualifying edge.
                    if (currentLength * mainScale.y < 1f)
                    {
                        currentRuns.Clear();
                        currentLength = 0;
                    }
                    // A gap longer than one thickness closes the run. Example: with thickness 0.5
                    // and edges of length 3 (valid), 0.2 (invalid) and 2 (valid), the gap is too
                    // short to close, so the run holds edges 0, 1 and 2 with length 5.2.
                    if (gapLength * mainScale.y > 1f && currentRuns.Count > 0)
                    {
                        sequences.Add(currentRuns.ToList());
                        currentRuns.Clear();
                        currentLength = 0f;
                    }
                }

                // A run still open at the last edge is kept whatever its length.
                if (i == edges.Length - 1 && currentRuns.Count > 0)
                {
                    sequences.Add(currentRuns.ToList());
                    currentRuns.Clear();
                    currentLength = 0f;
                }
            }

            foreach (var run in sequences)
            {
                foreach (var i in run)
                {
                    usesFirstEdge = usesFirstEdge || i == 0;
                    usesLastEdge = usesLastEdge || i == edges.Length - 1;
                }
            }
            // When runs touch both the first and the last edge, the strip crosses the loop's seam;
            // those ends get averaged normals and no caps, so the two pieces meet.
            var joinEnds = usesFirstEdge && usesLastEdge;

            if (sequences.Count == 0)
            {
                continue;
            }
            // The world height of one main texture tile.
            var thickness = 1f / mainScale.y;
            vertexSequences.Clear();
            var vs = new VertexSequence { Vertices = new List<Vertex>() };
            foreach (var run in sequences)
            {
                var currentDist = 0f;
                var lastV = Vector2.zero;
                for (int i = 0; i < run.Count; i++)
                {
                    var index = run[i];
                    var prevIndex = (index + edges.Length - 1) % edges.Length;
                    var nextIndex = (index + 1) % edges.Length;

                    var edge = edges[index];

                    var fNormal = i == 0;
                    var sNormal = i == run.Count - 1;
                    if (index == 0 && joinEnds)
                    {
                        fNormal = false;
                    }
                    if (index == edges.Length - 1 && joinEnds)
                    {
                        sNormal = false;
                    }

                    // Interior corners use the average of the two edge normals, so consecutive
                    // edges share one corner point and only each edge's start needs emitting; run
                    // ends use the edge's own normal.
                    var nA = fNormal ? edge.Normal : (edges[prevIndex].Normal + edge.Normal).normalized;
                    var nB = sNormal ? edge.Normal : (edges[nextIndex].Normal + edge.Normal).normalized;

                    // Displacement shifts the strip center along the normal, in units of half the
                    // thickness.
                    var a = nA * (thickness * .5f * outline.Displacement);
                    var b = nB * (thickness * .5f * outline.Displacement);

                    var v = edge.StartPosition + a;
                    var v2 = edge.EndPosition + b;

                    var onTangent = (v2 - v).normalized;

                    // A left cap reaches back along the edge by the cap's world width, 1 /
                    // leftCapScale.x, with coordinates 0 to 1; its second vertex does not link, so
                    // no quad joins it to the main strip's first vertex at the same spot.
                    if (fNormal && leftCapSegment.Valid)
                    {
                        vs.Vertices.Add(new Vertex()
                        {
                            LinkToNext = true,
                            Normal = nA,
                            Segment = leftCapSegment,
                            Position = v - onTangent / leftCapScale.x,
                            TextureCoordX = 0,
                        });
                        vs.Vertices.Add(new Vertex()
                        {
                            LinkToNext = false,
                            Normal = nA,
                            Segment = leftCapSegment,
                            Position = v,
                            TextureCoordX = 1
                        });
                    }

                    vs.Vertices.Add(new Vertex()
                    {
                        LinkToNext = true,
                        Normal = nA,
                        Segment = outlineSegment,
                        Position = v,
                    });

                    // currentDist sums center-line length between main vertices and becomes the
                    // sequence Length.
                    if (i > 0)
                    {
                        currentDist += (vs.Vertices[vs.Vertices.Count - 1].Position - lastV).magnitude;
                    }

                    lastV = vs.Vertices[vs.Vertices.Count - 1].Position;
                    // The run's last edge also adds its end point, which closes the main strip.
                    if (sNormal || i == run.Count - 1)
                    {
                        vs.Vertices.Add(new Vertex()
                        {
                            LinkToNext = false,
                            Normal = nB,
                            Segment = outlineSegment,
                            Position = v2,
                        });
                        currentDist += (vs.Vertices[vs.Vertices.Count - 1].Position - lastV).magnitude;
                    }
                    // The right cap mirrors the left one, reaching forward past the run's end.
                    if (sNormal && rightCapSegment.Valid)
                    {
                        vs.Vertices.Add(new Vertex()
                        {
                            LinkToNext = true,
                            Normal = nB,
                            Segment = rightCapSegment,
                            Position = v2,
                            TextureCoordX = 0,
                        });
                        vs.Vertices.Add(new Vertex()
                        {
                            LinkToNext = false,
                            Normal = nB,
                            Segment = rightCapSegment,
                            Position = v2 + onTangent / rightCapScale.x,
                            TextureCoordX = 1
                        });
                    }
                }
                // A copy is stored because vs.Vertices is cleared and reused for the next run.
                vertexSequences.Add(new VertexSequence { Length = currentDist, Vertices = vs.Vertices.ToList() });
                vs.Vertices.Clear();
            }

            if (vertexSequences.Count == 0)
            {
                continue;
            }

            foreach (var vertexSequence in vertexSequences)
            {
                // Stretches the texture so a whole number of tiles fit. Example: length 7 with
                // mainScale.x 0.3 gives 2.1 tiles, pieces 2 and over about 0.952; short runs still
                // get one tile.
                var dist = vertexSequence.Length * mainScale.x;
                var pieces = System.Math.Max(Mathf.RoundToInt(dist), 1f);
                var over = pieces / dist;

                float length = 0f;
                float maxLength = 0f;
                float free = 0;

                // Walks the main vertices, setting each texture coordinate and inserting split
                // vertices where a tile ends; cap vertices keep their 0 and 1.
                for (int i = 0; i < vertexSequence.Vertices.Count; i++)
                {
                    var vertex = vertexSequence.Vertices[i];
                    if (vertex.Segment != outlineSegment) continue;

                    // maxLength is the texture coordinate reached at this vertex within the
                    // current tile.
                    vertex.TextureCoordX = maxLength;
                    vertexSequence.Vertices[i] = vertex;

                    // The unlinked end of a strip closes the last tile at coordinate 1 and resets
                    // the tile position.
                    if (!vertex.LinkToNext)
                    {
                        vertex.TextureCoordX = 1.0f;
                        vertexSequence.Vertices[i] = vertex;
                        maxLength = 0;
                        continue;
                    }

                    var nextVertex = vertexSequence.Vertices[i + 1];
                    var newLength = (nextVertex.Position - vertex.Position).magnitude * mainScale.x * over;

                    length += newLength;

                    // free spreads the error of earlier early tile closes over the remaining
                    // quads.
                    newLength += free * newLength;

                    var maxLen = maxLength + newLength;

                    var dDist = pieces - length;
                    // When a tile ends within 0.05 of this quad's end and more than half a tile
                    // remains, the tile is closed here: an end vertex at coordinate 1 is inserted
                    // at the next position, which then starts at 0.
                    if (dDist > .5f && Mathf.Abs(maxLen - 1f) < .05f)
                    {
                        var endSeq = new Vertex()
                        {
                            LinkToNext = false,
                            Normal = nextVertex.Normal,
                            Position = nextVertex.Position,
                            Segment = outlineSegment,
                            TextureCoordX = 1.0f,
                        };

                        vertexSequence.Vertices.Insert(i + 1, endSeq);
                        i++;
                        free += (maxLen - 1f) / dDist;
                        maxLength = 0f;
                        continue;
                    }
                    // When tile boundaries fall inside the quad, an end vertex (coordinate 1) and
                    // a start vertex (coordinate 0) are inserted at each whole-number crossing.
                    // Example: maxLength 0.7 and newLength 0.8 give maxLen 1.5, a split at p = 0.3
                    // / 0.8 = 0.375, and 0.5 for the next vertex.
                    if (maxLen > 1)
                    {
                        var dTang = (nextVertex.Position - vertex.Position);

                        var z = 0;
                        for (var j1 = 1; j1 < maxLen; j1++)
                        {
                            z++;
                            var p = (j1 - maxLength) / newLength;
                            var lerpNormal = Vector2.Lerp(vertex.Normal, nextVertex.Normal, p);
                            var lerpV = vertex.Position + dTang * p;
                            var endSeq = new Vertex()
                            {
                                LinkToNext = false,
                                Normal = lerpNormal,
                                Position = lerpV,
                                Segment = outlineSegment,
                                TextureCoordX = 1.0f,
                            };
                            vertexSequence.Vertices.Insert(i + 1, endSeq);

                            var startSeq = new Vertex()
                            {
                                LinkToNext = true,
                                Normal = lerpNormal,
                                Position = lerpV,
                                Segment = outlineSegment,
                                TextureCoordX = 0,
                            };

                            vertexSequence.Vertices.Insert(i + 2, startSeq);
                            // Stepping past both inserts leaves i on the new start vertex, so
                            // later splits land after it in order.
                            i += 2;
                        }
                        // Removes one tile per split, leaving the fractional coordinate for the
                        // next vertex.
                        maxLen -= z;
                    }

                    maxLength = maxLen;
                }
            }

            foreach (var vertexSequence in vertexSequences)
            {
                foreach (var vertex in vertexSequence.Vertices)
                {
                    // Each Vertex becomes a top and a bottom mesh vertex, so the next Vertex's
                    // pair starts two indices on; every outline shares one index space.
                    var id = vertecies.Count + 2;
                    if (vertex.LinkToNext)
                    {
                        // The quad's triangles are ordered by winding so the strip faces the same
                        // way as the fill.
                        if (clockwise)
                        {
                            triangles.Add(vertecies.Count);
                            triangles.Add(vertecies.Count + 1);
                            triangles.Add(id);
                            triangles.Add(id + 1);
                            triangles.Add(id);
                            triangles.Add(vertecies.Count + 1);
                        }
                        else
                        {
                            triangles.Add(id);
                            triangles.Add(vertecies.Count + 1);
                            triangles.Add(vertecies.Count);
                            triangles.Add(vertecies.Count + 1);
                            triangles.Add(id);
                            triangles.Add(id + 1);
                        }
                    }

                    var rect = vertex.Segment.TextureRect;

                    // Top vertices sample the rect's top row and bottom vertices its bottom row,
                    // with x across the rect given by TextureCoordX.
                    uv.Add(new Vector2(rect.xMin + vertex.TextureCoordX * rect.width, rect.yMax));
                    uv.Add(new Vector2(rect.xMin + vertex.TextureCoordX * rect.width, rect.yMin));

                    vertecies.Add(vertex.Position + vertex.Normal * (thickness * .5f));
                    vertecies.Add(vertex.Position - vertex.Normal * (thickness * .5f));
                }
            }
        }

        var colorArray = new Color[vertecies.Count];

        for (int i = 0; i < colorArray.Length; i++)
        {
            colorArray[i] = _color;
        }

        var outlineMesh = new Mesh() { vertices = vertecies.ToArray(), uv = uv.ToArray(), colors = colorArray };
        outlineMesh.SetTriangles(triangles.ToArray(), 0);

        return outlineMesh;
    }

    public void UpdateMaterials()
    {
        // With outlines and an atlas, the renderer gets two materials, for the fill submesh and
        // the outline submesh built by Rebuild.
        if (!Collection) return;
        if (Collection.Skins.Count == 0) return;
        var skin = Collection.Skins[SkinIndex];
        if (skin.Outlines.Count > 0 && skin.OutlineAtlasTexture)
        {
            GetComponent<Renderer>().materials = new[]
            {
                skin.Material, skin.OutlineMaterial
            };
        }
        else
        {
            GetComponent<Renderer>().materials = new[]
            {
                skin.Material
            };
        }
    }

    /// <summary>
    /// Regenerates the whole mesh; it returns early, keeping the current mesh, when there is no
    /// collection or it has no skins.
    /// </summary>
    public void Rebuild()
    {
        if (!Collection) return;
        if (Collection.Skins.Count == 0) return;
        var skin = Collection.Skins[SkinIndex];
        UpdateMaterials();
        SmothedVertices.Clear();

        Vector3[] vertices;
        if (Smooth)
        {
            // Each control point is followed by the subdivision points of its span to the next
            // one, wrapping at the end to close the loop.
            for (int i = 0; i < Vertices.Count; i++)
            {
                SmothedVertices.Add(this[i]);
                SmoothInterpolate(i, this[i], this[i + 1], (this[i] - this[i + 1]).magnitude, .5f, .5f);
            }

            vertices = new Vector3[SmothedVertices.Count];
            for (int i = 0; i < SmothedVertices.Count; i++)
            {
                vertices[i] = SmothedVertices[i];
            }
        }
        else
        {
            vertices = new Vector3[Vertices.Count];
            for (int i = 0; i < Vertices.Count; i++)
            {
                vertices[i] = Vertices[i];
            }

        }

        var meshFilter = (MeshFilter) GetComponent(typeof(MeshFilter));
        // The existing mesh is reused and cleared, so with fewer than three points the object ends
        // up with an empty mesh.
        var mesh = meshFilter.sharedMesh ?? new Mesh();

        mesh.Clear();

        if (vertices.Length >= 3)
        {
            var terrainMesh = new Mesh() { vertices = vertices };

            var scale = new Vector3(1, 1, 0);
            if (skin.Texture)
            {
                scale = GetTextureScale(skin.Texture);
            }

            // UVs are local positions times the texture scale, so the fill tiles the texture
            // instead of stretching it over the shape.
            var uv = new Vector2[vertices.Length];
            for (int i1 = 0; i1 < vertices.Length; i1++)
            {
                uv[i1] = Vector3.Scale(vertices[i1], scale);
            }

            terrainMesh.uv = uv;

            var colorArray = new Color[vertices.Length];
            for (int i = 0; i < colorArray.Length; i++)
            {
                colorArray[i] = _color;
            }

            terrainMesh.colors = colorArray;

            var normals = new Vector3[vertices.Length];
            for (int i = 0; i < normals.Length; i++)
            {
                // Every normal points along -z, out of the terrain plane.
                normals[i] = Vector3.back;
            }

            terrainMesh.normals = normals;

            bool clockwise;

            // The triangulator also reports the winding, which sets the normal side and triangle
            // order in the outline and collider.
            terrainMesh.SetTriangles(JTbTriangulator.Triangulate(vertices, out clockwise), 0);
            if (skin.Outlines.Count > 0 && skin.OutlineAtlasTexture)
            {
                var outlineMesh = BuildOutline(vertices, clockwise, skin);

                var combine = new[] {
                    new CombineInstance() {mesh = terrainMesh, transform = Matrix4x4.identity},
                    new CombineInstance() {mesh = outlineMesh, transform = Matrix4x4.identity},
                };

                // mergeSubMeshes false keeps fill and outline as two submeshes that match the two
                // materials; the temporary meshes are destroyed after combining.
                mesh.CombineMeshes(combine, false);
                Destroy(terrainMesh);
                Destroy(outlineMesh);
            }
            else
            {
                // Without outlines, the fill mesh replaces the reused mesh, which is destroyed
                // first.
                Destroy(mesh);
                mesh = terrainMesh;
            }

            // Builds a wall along the loop, extruded along z: each point gives a front vertex at
            // ColliderOffset and a back vertex ColliderWidth further, and the first point repeats
            // at the end to close the loop. Example: 4 points give 10 vertices and 24 triangle
            // indices.
            if (ColliderType == ColliderOption.Collider_3D)
            {
                var colMesh = new Mesh();
                var offsetFront = new Vector3(0, 0, ColliderOffset);
                var offsetBack = new Vector3(0, 0, ColliderWidth);
                var colVert = new Vector3[vertices.Length * 2 + 2];

                for (int i = 0; i <= vertices.Length; i++)
                {
                    Vector3 colVertex = vertices[i % vertices.Length] + offsetFront;
                    colVert[i * 2] = colVertex;
                    colVert[i * 2 + 1] = colVertex + offsetBack;
                }
                var colTri = new int[vertices.Length * 2 * 3];
                for (int i = 0; i < vertices.Length; i++)
                {
                    var j = i * 6;
                    var id = i * 2;
                    // Triangle order flips with winding so the wall faces the same way for both
                    // windings.
                    if (clockwise)
                    {
                        colTri[j] = id + 2;
                        colTri[j + 1] = id + 1;
                        colTri[j + 2] = id;
                        colTri[j + 3] = id + 1;
                        colTri[j + 4] = id + 2;
                        colTri[j + 5] = id + 3;
                    }
                    else
                    {
                        colTri[j] = id;
                        colTri[j + 1] = id + 1;
                        colTri[j + 2] = id + 2;
                        colTri[j + 3] = id + 3;
                        colTri[j + 4] = id + 2;
                        colTri[j + 5] = id + 1;
                    }

                }
                colMesh.vertices = colVert;
                colMesh.SetTriangles(colTri, 0);
                // The previous collider mesh is destroyed before being replaced.
                Destroy(Collider3D.sharedMesh);
                Collider3D.sharedMesh = colMesh;
            }
        }

        meshFilter.mesh = mesh;
    }
}
