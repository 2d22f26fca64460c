// Stand-in for TextMeshPro's TextAlignmentOptions and TMP_VertexDataUpdateFlags enums (TMPro), with Unity's values.
using System;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Center = 514,
    }

    [Flags]
    public enum TMP_VertexDataUpdateFlags
    {
        None = 0,
        Colors32 = 16,
    }
}
