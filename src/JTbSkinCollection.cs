using System.Collections.Generic;
using UnityEngine;

/// <summary>Texture collection. Used with a <see cref="JTbTerrain"/>.</summary>
public class JTbSkinCollection : ScriptableObject
{
    /// <summary>
    /// Version numbers are saved with the asset alongside the data, so older saved data can be told
    /// apart.
    /// </summary>
    private const int SkinCollectionActualVersion = 1;

    [SerializeField]
    private string _dataPath;

    [SerializeField]
    private int _version = SkinCollectionActualVersion;

    /// <summary>Skins.</summary>
    public List<Skin> Skins = new List<Skin>();

    public float CameraOrthoSize = 10;

    public float FakeOrthoSize;

    public int ScreenHeight = 640;
    
    /// <summary>Container for a single skin texture.</summary>
    [System.Serializable]
    public class Skin
    {
        private const int SkinActualVersion = 1;

        /// <summary>Name.</summary>
        public string Name;

        [SerializeField]
        private Texture2D _outlineAtlasTexture;

        [SerializeField]
        private Material _outlineMaterial;

        [SerializeField]
        private Texture2D _texture;

        [SerializeField]
        private Material _material;

        [SerializeField]
        private int _version = SkinActualVersion;

        [SerializeField]
        private int _originalIndex = -1;
        
        /// <summary>Initializes a new instance of the <see cref="JTbSkinCollection.Skin"/> class.</summary>
        /// <param name="name">The name.</param>
        /// <param name="collection">The associated skin collection.</param>
        public Skin(string name, JTbSkinCollection collection)
        {
            Name = name;
        }

        /// <summary>Gets the index in the set of skin textures the skin was originally imported with.</summary>
        /// <value>The original index.</value>
        /// <example>-1 means the skin was created manually, any other number is the original index.</example>
        public int OriginalIndex
        {
            get { return _originalIndex; }
        }

        /// <summary>Gets or sets the texture.</summary>
        /// <value>The texture.</value>
        public Texture2D Texture
        {
            get
            {
                // Returns the stored field, so reading this never creates a material.
                return _texture;
            }

            set
            {
                // Assigning the same texture again returns early and leaves the material as it is.
                if (value == _texture)
                {
                    return;
                }

                _texture = value;
                // Goes through Material, so setting a texture also creates the material when it is
                // missing.
                Material.mainTexture = _texture;
            }
        }

        /// <summary>Gets the material with <see cref="Texture"/> assigned to mainTexture.</summary>
        /// <value>The material.</value>
        /// <remarks>Created if it does not exist.</remarks>
        public Material Material
        {
            get
            {
                // The Unity bool check is used, so a destroyed material is replaced as well as a
                // null one.
                if (!_material)
                {
                    // The new material picks up the current texture; it is not saved as an asset
                    // here.
                    _material = new Material(Shader.Find("Sprites/Diffuse")) { mainTexture = _texture };
                }

                return _material;
            }
        }

        /// <summary>Gets or sets the outline atlas texture.</summary>
        /// <value>The outline atlas texture.</value>
        public Texture2D OutlineAtlasTexture
        {
            get
            {
                return _outlineAtlasTexture;
            }

            set
            {
                if (value == _outlineAtlasTexture)
                {
                    return;
                }

                _outlineAtlasTexture = value;
                // Goes through OutlineMaterial, so the outline material is created on demand when
                // missing.
                OutlineMaterial.mainTexture = _outlineAtlasTexture;
            }
        }

        /// <summary>Gets the outline material with <see cref="OutlineAtlasTexture"/> assigned to mainTexture.</summary>
        /// <value>The outline material.</value>
        /// <remarks>Created if it does not exist.</remarks>
        public Material OutlineMaterial
        {
            get
            {
                if (!_outlineMaterial)
                {
                    // Outlines use the unlit sprite shader, while the main texture uses the lit
                    // one.
                    _outlineMaterial = new Material(Shader.Find("Sprites/Default")) { mainTexture = _outlineAtlasTexture };
                }

                return _outlineMaterial;
            }
        }

        /// <summary>Gets collection of outline information for this skin.</summary>
        /// <value>The outlines.</value>
        public List<Outline> Outlines = new List<Outline>();

        /// <summary>Returns a <see cref="System.String"/> that represents the current <see cref="JTbSkinCollection.Skin"/>.</summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="JTbSkinCollection.Skin"/>.</returns>
        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>Container for a single outline (a set of 1-3 segments).</summary>
    [System.Serializable]
    public class Outline
    {
        /// <summary>Side the outline is applied to.</summary>
        public enum SideOption
        { Top, Bottom, Left, Right, Custom }

        private const int OutlineActualVersion = 1;

        /// <summary>Displacement amount from originating vertex.</summary>
        public float Displacement;

        /// <summary>Offset of cap direction down the spline.</summary>
        public float CapOffset;

        /// <summary>Direction cap is pointing in.</summary>
        public Vector2 Direction;

        [SerializeField]
        private SideOption _side;

        [SerializeField]
        private int _version = OutlineActualVersion;

        /// <summary>Container of 1-3 segments of the outline definition per texture outline description.</summary>
        [System.Serializable]
        public class Segment
        {
            /// <summary>Location of image in skin texture.</summary>
            public Rect TextureRect;

            /// <summary>Segment type.</summary>
            /// <remarks>2 caps per outline are optional.</remarks>
            public SegmentType Type;

            [SerializeField]
            private string _textureGUID = string.Empty;

            /// <summary>Enum of possible outline segment types.</summary>
            public enum SegmentType
            { LeftCap, Main, RightCap }

            /// <summary>Determines if GUID is valid.</summary>
            public bool Valid
            {
                get { return !string.IsNullOrEmpty(_textureGUID); }
            }
        }

        /// <summary>Collection of 1-3 skin segments.</summary>
        [SerializeField]
        public List<Segment> Segments = new List<Segment>();

        /// <summary>Angle variation off the primary <see cref="Direction"/> for each outline.</summary>
        public float Variation = 45f;

        [SerializeField]
        private int _originalIndex = -1;

        /// <summary>Initializes a new instance of the <see cref="JTbSkinCollection.Outline"/> class.</summary>
        /// <param name="skin">The associated skin.</param>
        public Outline(Skin skin)
        {
        }

        /// <summary>Gets the index in the set of outlines the skin textures was originally imported with.</summary>
        /// <value>The original index.</value>
        /// <example>-1 means the outline was created manually, any other number is the original index.</example>
        public int OriginalIndex
        {
            get { return _originalIndex; }
        }

        /// <summary>Determines which side (or possibly a custom angle) the outline should be applied.</summary>
        /// <example>Top, Bottom, Left, Right, Custom.</example>
        /// <remarks>
        ///     <para>These represent the shape of the spline.</para>
        ///     <para>You could say this is the 'main' direction the outlines are going in.</para>
        /// </remarks>
        public SideOption Side
        {
            get
            {
                return _side;
            }

            set
            {
                _side = value;

                // Any non-custom side resets Variation to 45, so a custom variation only survives
                // on Custom.
                if (_side != SideOption.Custom)
                {
                    Variation = 45f;
                }

                // Custom leaves Direction unchanged so a hand-set direction is kept.
                switch (_side)
                {
                    case SideOption.Top:
                        Direction = Vector2.up;
                        break;
                    case SideOption.Bottom:
                        Direction = -Vector2.up;
                        break;
                    case SideOption.Left:
                        Direction = -Vector2.right;
                        break;
                    case SideOption.Right:
                        Direction = Vector2.right;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>Gets or sets the left cap segment.</summary>
        /// <value>The left cap segment.</value>
        /// <remarks>See <see cref="Segment"/> for more details.</remarks>
        public Segment LeftCapSegment
        {
            get
            {
                return Get(Segment.SegmentType.LeftCap);
            }

            set
            {
                Set(value, Segment.SegmentType.LeftCap);
            }
        }

        /// <summary>Gets or sets the right cap segment.</summary>
        /// <value>The right cap segment.</value>
        /// <remarks>See <see cref="Segment"/> for more details.</remarks>
        public Segment RightCapSegment
        {
            get
            {
                return Get(Segment.SegmentType.RightCap);
            }

            set
            {
                Set(value, Segment.SegmentType.RightCap);
            }
        }

        /// <summary>Gets or sets the main segment.</summary>
        /// <value>The main segment.</value>
        /// <remarks>See <see cref="Segment"/> for more details.</remarks>
        public Segment MainSegment
        {
            get
            {
                return Get(Segment.SegmentType.Main);
            }

            set
            {
                Set(value, Segment.SegmentType.Main);
            }
        }

        private Segment Get(Segment.SegmentType type)
        {
            Segment data = Segments.Find(item => item.Type == type);
            // When no segment of that type exists, a new unsaved segment is returned; changing it
            // does not change Segments.
            return data ?? new Segment { Type = type };
        }

        private void Set(Segment value, Segment.SegmentType type)
        {
            // Null values and values whose Type differs from the slot are ignored without error.
            if (value == null || value.Type != type)
            {
                return;
            }

            // The first segment of the same type is replaced, so each type keeps at most one entry
            // through this path.
            for (int i = 0; i < Segments.Count; i++)
            {
                if (Segments[i].Type != type)
                {
                    continue;
                }

                Segments[i] = value;
                return;
            }

            // A type not present yet is appended, which is how the list grows up to three
            // segments.
            Segments.Add(value);
        }
    }

    /// <summary>Path where the original import of all skin and outline data sprites/textures are stored.</summary>
    /// <value>The data path.</value>
    public string DataPath { get { return _dataPath; } }

    /// <summary>Gets the index of the skin in this collection.</summary>
    /// <param name="skinName">Name of the skin.</param>
    /// <param name="index">Returns index if function returns true.</param>
    /// <returns><c>true</c> if skin was found by exact name match, <c>false</c> otherwise.</returns>
    public bool GetSkinIndex(string skinName, ref int index)
    {
        // Matching is exact and case-sensitive, and the first match wins when names repeat.
        for (int i = 0; i < Skins.Count; i++)
        {
            if (Skins[i].Name != skinName)
            {
                continue;
            }

            index = i;
            return true;
        }

        // On a miss index is left unchanged, so callers must check the return value.
        return false;
    }
}
