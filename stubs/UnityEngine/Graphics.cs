// Stand-in for the Unity engine (Graphics): Blit really copies pixels between textures; DrawMesh draws nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        // Copies the source, scaled with bilinear filtering, into dest (or the screen, which keeps nothing), and
        // leaves dest as the active render texture, as the engine does.
        public static void Blit(Texture source, RenderTexture dest)
        {
            RenderTexture.active = dest;
            if (dest == null || source == null) return;
            Color[] px = dest.Texels;
            int w = dest.width, h = dest.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    px[y * w + x] = source.Sample((x + 0.5f) / w, (y + 0.5f) / h);
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
