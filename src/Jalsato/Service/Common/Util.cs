/*
 * Util counts the items of any non-generic sequence and turns a RenderTexture into a new Sprite
 * backed by a Texture2D. The copy goes either through a plain unlit material, or through a blur
 * material applied blurCount times while bouncing between two temporary render textures.
 */
using System;
using System.Collections;

using UnityEngine;

namespace Jalsato.Service.Common
{
    public class Util
    {
        [Serializable]
        public class StringKeyIntValuePare
        {
            public string Key;
            public int Value;
        }

        /// <summary>
        /// Counts by stepping the enumerator to its end; the enumerator is neither reset nor
        /// disposed.
        /// </summary>
        public static int Count(IEnumerable enumerable)
        {
            int count = 0;
            IEnumerator enumerator = enumerable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                count++;
            }
            return count;
        }

		public static Sprite CreateCapturedSprite( RenderTexture renderTex, int blurCount )
		{
			Texture2D t = new Texture2D( renderTex.width, renderTex.height, TextureFormat.ARGB32, false );

			if( blurCount <= 0 )
			{
				Material m = GameObject.Instantiate( Resources.Load<Material>("Materials/DefaultUnlit") ) as Material;

				RenderTexture destRenderTex = new RenderTexture( renderTex.width, renderTex.height, 0 );
				destRenderTex.DiscardContents();
				Graphics.Blit( renderTex, destRenderTex, m );
				// ReadPixels reads from whichever render texture is active, so the target is made
				// active first and cleared afterwards.
				RenderTexture.active = destRenderTex;
				t.ReadPixels( new Rect(0,0, renderTex.width, renderTex.height), 0, 0 );
				t.Apply();
				RenderTexture.active = null;

				destRenderTex.Release();
				GameObject.Destroy( destRenderTex );
			}
			else
			{
				Material m = GameObject.Instantiate( Resources.Load<Material>("Materials/Blur") ) as Material;
				// 1 / width is one texel in UV units, e.g. about 0.00195 for a 512-wide source.
				m.SetFloat("_Size", 1.0f / renderTex.width );

				RenderTexture[] renderTexList = new RenderTexture[]{
					new RenderTexture( renderTex.width, renderTex.height, 0 ),
					new RenderTexture( renderTex.width, renderTex.height, 0 ),
				};
		
				renderTexList[0].DiscardContents();
				Graphics.Blit( renderTex, renderTexList[0], m );

				// Pass i reads index (i-1)%2 and writes index i%2; with blurCount 3 the passes go
				// source→0, 0→1, 1→0, so the result is read from (3-1)%2 = 0.
				for( int i = 1; i < blurCount; ++i )
				{
					renderTexList[i%2].DiscardContents();
					Graphics.Blit( renderTexList[(i-1)%2], renderTexList[i%2], m );
				}

				RenderTexture.active = renderTexList[ (blurCount-1)%2 ];
				t.ReadPixels( new Rect(0,0, renderTex.width, renderTex.height), 0, 0 );
				t.Apply();
				RenderTexture.active = null;

				renderTexList[1].Release();
				GameObject.Destroy( renderTexList[1] );
				renderTexList[0].Release();
				GameObject.Destroy( renderTexList[0] );
				GameObject.Destroy( m );
			}

			return Sprite.Create( t, new Rect( 0,0, t.width, t.height ), Vector2.zero );
		}
	}
}
