/*
 * When renderQueue is positive, sets that render queue on the material of every renderer in the
 * children. The per-renderer materials this creates are destroyed together with the object.
 */
using UnityEngine;
using TelmeLor.Framework;
    
    namespace TelmeLor.Framework
    {
        /// <summary>
        /// 指定渲染队列的通用组件
        /// </summary>
        public class RenderQueueSelector : MonoBehaviourBase
        {
            public int renderQueue;

            public Renderer[] childMat;

            public override void InitOnce()
            {
                if (!isInitOnceDone)
                {
                    // Reading Renderer.material gives each renderer its own material instance, so
                    // shared materials keep their queue; a renderQueue of 0 or less changes
                    // nothing.
                    childMat = GetComponentsInChildren<Renderer>();
                    for (int i = 0; i < childMat.GetLength(0); i++)
                    {
                        //只有若干种默认队列，如果有指定要优先取读特效层面的指定，直接覆盖，修改就行
                        //确保引用是对的，只要在材质中创建新的引用，自动destroy的时候会删除，而不会影响引用
                        if (renderQueue > 0)
                        {
                            childMat[i].material.renderQueue = renderQueue;
                        }
                    }
                }

                base.InitOnce();
            }

            protected override void OnDestroy()
            {
                // Destroys the instances created in InitOnce, which is where childMat is filled.
                if (renderQueue > 0)
                {
                    for (int i = 0; i < childMat.GetLength(0); i++)
                    {
                        DestroyImmediate(childMat[i].material);
                    }
                }

                base.OnDestroy();
            }
        }
    }
