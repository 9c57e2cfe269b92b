// Stand-in for TextMesh Pro text (engine stand-in: holds the text; ForceMeshUpdate lays out one unit-high quad per character, nothing is drawn).
using UnityEngine;

namespace TMPro
{
    public enum TMP_VertexDataUpdateFlags { None = 0, Vertices = 1, All = 255 }

    public struct TMP_CharacterInfo
    {
        public bool isVisible;
        public Vector3 topLeft, bottomLeft;
        public int materialReferenceIndex, vertexIndex;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = { new TMP_MeshInfo { vertices = new Vector3[0] } };
    }

    public partial class TextMeshPro : MonoBehaviour
    {
        public string text;
        public Color color = Color.white;
        public TMP_TextInfo textInfo = new TMP_TextInfo();

        public void ForceMeshUpdate()
        {
            string s = text ?? "";
            var info = new TMP_TextInfo { characterCount = s.Length, characterInfo = new TMP_CharacterInfo[s.Length] };
            var verts = new Vector3[s.Length * 4];
            for (int i = 0; i < s.Length; i++)
            {
                info.characterInfo[i] = new TMP_CharacterInfo { isVisible = !char.IsWhiteSpace(s[i]), topLeft = new Vector3(i, 1f, 0f), bottomLeft = new Vector3(i, 0f, 0f), vertexIndex = i * 4 };
                verts[i * 4] = new Vector3(i, 0f, 0f); verts[i * 4 + 1] = new Vector3(i, 1f, 0f);
                verts[i * 4 + 2] = new Vector3(i + 1, 1f, 0f); verts[i * 4 + 3] = new Vector3(i + 1, 0f, 0f);
            }
            info.meshInfo[0].vertices = verts;
            textInfo = info;
        }

        /// <summary>
        /// Does nothing in this stub; in TextMesh Pro it pushes edited vertex data into the mesh,
        /// so vertex edits made here stay only in textInfo.
        /// </summary>
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
    }
}
