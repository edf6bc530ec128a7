/*
 * Gathers scene statistics for a singleton: counts of active GameObjects and renderers, unique and
 * loaded materials, and an estimate of the memory used by the main textures of active renderers.
 * Private refresh routines write into fields, and static getters read those fields through the
 * singleton Instance. The getters return whatever the last refresh stored, or zero and empty
 * values if none has run. InitOnce has to run first because it creates the lists that the refresh
 * routines and Cleanup clear.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TelmeLor.Framework
{
    public class MemoryStats : SingletonMonoBase<MemoryStats>
    {
        // Sizes
        public const float SIZE_MB = 1048576f;

        private uint gcmLocalSize;

        /// <summary>
        /// Holds each texture once, so a texture shared by several materials is counted and sized
        /// only once.
        /// </summary>
        private List<Texture> UsedTextureList;
        private uint usedTexturesCount;
        private float usedTexturesMemory;
       
        private float sceneObjectsCount;
        private float renderersCount;

        private List<Material> activeMaterials;

        private float materialsCount;

        /// <summary>
        /// Creates the lists only on the first call, guarded by isInitOnceDone.
        /// </summary>
        public override void InitOnce()
        {
            if (!isInitOnceDone)
            {
                UsedTextureList = new List<Texture>();
                activeMaterials = new List<Material>();
            }

            base.InitOnce();
        }

        public void Update()
        {
        }

        /// <summary>
        /// Resets the totals, then walks every Renderer whose GameObject is active in the hierarchy
        /// and takes the main texture of each shared material. Each distinct texture adds its byte
        /// size, and the total is converted to megabytes at the end. Example: a single 1024×1024
        /// RGBA32 texture with one mip level gives 4,194,304 bytes, which is 4.
        /// </summary>
        private void RefreshTextureStats()
        {
            UsedTextureList.Clear();
            usedTexturesMemory = 0;
            usedTexturesCount = 0;

            Renderer[] renderers = (Renderer[])FindObjectsOfType(typeof(Renderer));
            foreach (Renderer rend in renderers)
            {
                if (rend.gameObject.activeInHierarchy)
                {
                    foreach (Material mat in rend.sharedMaterials)
                    {
                        // Empty material slots and materials without a main texture are skipped.
                        Texture tMainTexture = mat != null ? mat.mainTexture : null;

                        if (tMainTexture != null && !UsedTextureList.Contains(tMainTexture))
                        {
                            UsedTextureList.Add(tMainTexture);
                            usedTexturesCount++;
                            int tTexSize = CalculateTextureSizeBytes(tMainTexture);
                            usedTexturesMemory += tTexSize;
                        }
                    }
                }
            }

            usedTexturesMemory = usedTexturesMemory / SIZE_MB;
        }

        /// <summary>
        /// Formats not matched here return 0, so textures in those formats add nothing to the
        /// total.
        /// </summary>
        private int GetBitsPerPixel(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8: // Alpha-only texture format, 8 bit integer.
                    return 8;
                case TextureFormat.ARGB4444: // A 16 bits/pixel texture format. Texture stores color with an alpha chanel. 
                    return 16;
                case TextureFormat.RGBA4444: // A 16 bits/pixel texture format.
                    return 16;
                case TextureFormat.RGB24: // Color texture format, 8-bits per channel.
                    return 24;
                case TextureFormat.RGBA32: // Color with alpha texture format, 8-bits per channel.
                    return 32;
                case TextureFormat.ARGB32: // Color with alpha texture format, 8-bits per channel.
                    return 32;
                case TextureFormat.RGB565: // A 16 bit color texture format. 
                    return 16;
                case TextureFormat.DXT1: // Compressed color texture format.
                    return 4;
                case TextureFormat.DXT5: // Compressed color with alpha channel texture format.
                    return 8;
                case TextureFormat.ETC_RGB4: // Compressed color texture format.
                    return 4;
                case TextureFormat.PVRTC_RGB2: // PowerVR (iOS) 2 bits/pixel compressed color texture format.
                    return 2;
                case TextureFormat.PVRTC_RGBA2: // PowerVR (iOS) 2 bits/pixel compressed with alpha channel texture format.
                    return 2;
                case TextureFormat.PVRTC_RGB4: // PowerVR (iOS) 4 bits/pixel compressed color texture format.
                    return 4;
                case TextureFormat.PVRTC_RGBA4: // PowerVR (iOS) 4 bits/pixel compressed with alpha channel texture format.
                    return 4;
                case TextureFormat.ATC_RGB4:
                    return 4;
                case TextureFormat.ATC_RGBA8:
                    return 8;
                case TextureFormat.BGRA32: // Format returned by iPhone camera
                    return 32;
                case TextureFormat.ATF_RGB_DXT1:
                case TextureFormat.ATF_RGBA_JPG:
                case TextureFormat.ATF_RGB_JPG:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// For a Texture2D, sums every mip level, halving width and height with integer division
        /// each time. Example: 256×256 RGBA32 with 3 mips gives 262,144 + 65,536 + 16,384 = 344,064
        /// bytes.
        /// </summary>
        private int CalculateTextureSizeBytes(Texture tTexture)
        {
            int tWidth = tTexture.width;
            int tHeight = tTexture.height;

            if (tTexture is Texture2D)
            {
                Texture2D tTex2d = tTexture as Texture2D;
                int bitsPerPixel = GetBitsPerPixel(tTex2d.format);
                int mipMapCount = tTex2d.mipmapCount;
                int mipLevel = 1;
                int tSize = 0;
                while (mipLevel <= mipMapCount)
                {
                    tSize += tWidth * tHeight * bitsPerPixel / 8;
                    tWidth /= 2;
                    tHeight /= 2;
                    mipLevel++;
                }

                return tSize;
            }
            else if (tTexture is Cubemap)
            {
                Cubemap tCubemap = tTexture as Cubemap;
                int bitsPerPixel = GetBitsPerPixel(tCubemap.format);
                // Six faces of width × height each, with no mip levels counted. Example: a 512
                // RGB24 cubemap gives 512 × 512 × 6 × 3 = 4,718,592 bytes.
                return tWidth * tHeight * 6 * bitsPerPixel / 8;
            }
            // Texture types other than Texture2D and Cubemap count as zero bytes.
            return 0;
        }

        public void RefreshMemoryStats()
        {
        }

        public static float GetTotalUserMemory()
        {
            return 0;
        }

        public static float GetAvailableUserMemory()
        {
            return 0;
        }

        // Memory sizes
        public static float GetMaxSystemSize()
        {
            return 0;
        }

        public static float GetCurrentSystemSize()
        {
            return 0;
        }

        public static float GetCurrentInuseSize()
        {
            return 0;
        }

        public static float GetMaxVideoMemory()
        {
            return 0;
        }

        public static float GetFreeVideoMemory()
        {
            return 0;
        }

        public static float GetNumberOfSceneObjects()
        {
            // The static getters go through the singleton instance, so they report that instance's
            // last stored values.
            return SingletonMonoBase<MemoryStats>.Instance.sceneObjectsCount;
        }

        public static float GetNumberOfActiveRenderers()
        {
            return SingletonMonoBase<MemoryStats>.Instance.renderersCount;
        }

        public static float GetNumberOfUniqueMaterials()
        {
            return SingletonMonoBase<MemoryStats>.Instance.activeMaterials.Count;
        }

        private void updateSceneStats()
        {
            getNumberOfSceneObjects();
            getNumberOfActiveRenderers();
            getNumberOfActiveMaterials();
            getNumberOfMaterials();
        }

        private void getNumberOfSceneObjects()
        {
            int tCount = 0;

            // FindObjectsOfTypeAll also returns inactive objects, so only those active in the
            // hierarchy are counted.
            object[] ts = FindObjectsOfTypeAll(typeof(GameObject));
            foreach (GameObject t in ts)
            {
                if (t.activeInHierarchy)
                {
                    tCount = tCount + 1;
                }
            }

            sceneObjectsCount = tCount;
        }

        private void getNumberOfActiveRenderers()
        {
            int tCount = 0;

            Renderer[] ts = (Renderer[])FindObjectsOfType(typeof(Renderer));
            foreach (Renderer t in ts)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    tCount = tCount + 1;
                }
            }

            renderersCount = tCount;
        }

        private void getNumberOfActiveMaterials()
        {
            // Unlike the texture pass, this collects materials from all returned renderers with no
            // activeInHierarchy check.
            Renderer[] renderers = (Renderer[])FindObjectsOfType(typeof(Renderer));

            activeMaterials.Clear();
            // TrimExcess frees the list's spare capacity before it is refilled.
            activeMaterials.TrimExcess();

            foreach (Renderer rend in renderers)
            {
                foreach (Material mat in rend.sharedMaterials)
                {
                    if (!activeMaterials.Contains(mat))
                    {
                        activeMaterials.Add(mat);
                    }
                }
            }

        }

        private void getNumberOfMaterials()
        {
            // Counts every loaded Material object, not only those on renderers, so the result can
            // differ from the unique-material count.
            Material[] _materials = (Material[])FindObjectsOfType(typeof(Material));
            materialsCount = _materials.GetLength(0);
        }

        public static float GetNumberOfMaterials()
        {
            return SingletonMonoBase<MemoryStats>.Instance.materialsCount;
        }


        public static uint GetUsedTexturesCount()
        {
            return SingletonMonoBase<MemoryStats>.Instance.usedTexturesCount;
        }

        public static float GetUsedTexturesMemory()
        {
            return SingletonMonoBase<MemoryStats>.Instance.usedTexturesMemory;
        }



        /// <summary>
        /// Empties both lists and frees their capacity before the base cleanup; InitOnce must
        /// already have created them.
        /// </summary>
        public override void Cleanup()
        {
            UsedTextureList.Clear();
            UsedTextureList.TrimExcess();

            activeMaterials.Clear();
            activeMaterials.TrimExcess();

            base.Cleanup();
        }


    }
}
