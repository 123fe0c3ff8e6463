/*
 * Decodes a binary animation buffer into named sequences of per-frame mesh data and answers
 * lookups by sequence name and frame number. The constructor reads in one fixed order: shared
 * pools of vectors, strings, program objects and colors; index tables that group pool entries into
 * arrays; mesh records that point into those tables; and per-sequence records that pick meshes,
 * event labels and program-object dictionaries by index. Every list is prefixed by an Int32 count,
 * so each read must match the writer's order exactly. Sequence chains its frames with the last one
 * pointing back to loopTo, and the first sequence read becomes the default for null-name queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Jalsato.Ville
{
	public class OfflineRenderedMesh
	{
		// Constructor --------------------
		public OfflineRenderedMesh(ref byte[] src, int textureLayer = -1)
		{
			// The buffer is only read through the BinaryReader here.
			using(var stream = new MemoryStream(src))
			{
				using(var reader = new BinaryReader(stream))
				{
					// The first Int32 of the buffer is the frame rate, stored before any pool.
					frameRate = reader.ReadInt32();
					List<Vector2> vec2 = ReadVector2Array(reader);
					List<Vector3> vec3 = ReadVector3Array(reader);
					List<string> strArray = ReadStringArray(reader);
					List<MeshProgramObject> pObj = ReadMeshProgramObject(reader);
					List<Color> colArray = ReadColorArray(reader);
					ReadBoundsArray(reader, vec3);
					// One MeshTable is shared by every MeshInfo2 built below, and those records
					// refer into it by index.
					MeshTable table = new MeshTable();
					table.vec2Array = ReadIndexArray(reader, vec2);
					table.vec3Array = ReadIndexArray(reader, vec3);
					table.intArray = ReadIntArray(reader);
					table.colorArray = ReadIndexArray(reader, colArray);
					// Each entry is an array of strings picked from strArray by index; sequences
					// later pick these arrays per frame as event labels.
					List<string[]> strArrayArray = ReadIndexArray(reader, strArray);
					List<Dictionary<string, MeshProgramObject>> pObjArray = ReadMeshProgramObjectArray(reader, pObj); 
					List<MeshInfo2> mesh = ReadMeshArray(reader, table);
					sequences = new Dictionary<string, Sequence>();
					// One record per sequence, always read in this order: a string list, mesh ids,
					// event ids, the name pairs, program-object ids and the loop frame.
					for(int j=0, l=reader.ReadInt32(); j<l; j++)
					{
						ReadStringArray(reader); // ここでは、このデータは使わない。
						List<MeshInfo> meshInfoArray = ReadIndexMeshInfo(reader, mesh, textureLayer);
						List<string[]> frameEventLabelArray = ReadIndex(reader, strArrayArray);
						// The key is the joined pair string, e.g. pairs (a,1) and (b,2) give
						// "a@1|b@2"; a repeated name replaces the earlier sequence.
						string seqName = ReadStringPairs(reader);
						List<Dictionary<string, MeshProgramObject>> pObjIndex = ReadMeshProgramObjectIndex(reader, pObjArray);
						int loopTo = reader.ReadInt32();
						sequences[seqName] = new Sequence(meshInfoArray, frameEventLabelArray, pObjIndex, loopTo);
						// Only the first sequence read sets the default, even if its entry is
						// later replaced.
						if(defaultSequenceName == null)
						{
							defaultSequenceName = seqName;
						}
					}
				}
			}
		}

		/// <summary>
		/// フレームレートを取得します。
		/// </summary>
		/// <value>フレームレート</value>
		public int FrameRate
		{
			get { return frameRate; }
		}

		/// <summary>
		/// 含んでいるシーケンス名の一覧を取得します。
		/// </summary>
		/// <value>シーケンス名の配列</value>
		public string[] SequenceNames
		{
			get
			{
				// Returns a copy, so the key set cannot be changed through it; the order follows
				// the dictionary's enumeration.
				var res = new string[sequences.Keys.Count];
				sequences.Keys.CopyTo(res, 0);
				return res;
			}
		}

		/// <summary>
		/// すべてのシーケンスをまとめた構造体を取得します。
		/// </summary>
		/// <returns>構造体</returns>
		public Dictionary<string, Sequence> GetAllSequences()
		{
			// Returns the instance's own dictionary, not a copy, so changes made by the caller are
			// seen by every later lookup.
			return sequences;
		}

		/// <summary>
		/// リソースを破棄します。
		/// </summary>
		public virtual void Destroy()
		{
		}

		/// <summary>
		/// アニメーションの指定したフレームのFrameInfoを取得します。
		/// </summary>
		/// <param name="sequenceName">シーケンス名。使用しない場合はnull。</param>
		/// <param name="frameNo">フレーム番号</param>
		/// <returns>FrameInfo</returns>
		public FrameInfo GetFrame(string sequenceName=null, int frameNo=0)
		{
			if(sequenceName==null)
			{
				// A null name falls back to the default, which is the first sequence read unless
				// SetDefaultSequenceName changed it.
				sequenceName = defaultSequenceName;
			}
			Sequence sequence;
			if(!sequences.TryGetValue(sequenceName, out sequence))
			{
				Debug.LogError("GetFrame null " + sequenceName);
				return null;
			}
			// frameNo goes straight to the frame list, so it must be in 0..Count-1; moving past
			// the end is left to the caller, for example through FrameInfo.next.
			return sequence.GetAt(frameNo);
		}
		
		/// <summary>
		/// シーケンスのフレーム数を取得する
		/// </summary>
		/// <param name="sequenceName">シーケンス名。トリガーで取得するシーケンス名。</param>
		/// <returns>シーケンスのフレーム数</returns>
		public int GetFrameCount(string sequenceName=null)
		{
			if(sequenceName==null)
			{
				sequenceName = defaultSequenceName;
			}
			
			Sequence sequence;
			if(!sequences.TryGetValue(sequenceName, out sequence))
			{
				// Unlike GetFrame, an unknown name returns 0 without logging an error.
				return 0;
			}
			return sequence.Count;
		}
		
		/// <summary>
		/// アニメーションの指定したフレームの情報をレンダリング用の情報として取得します。
		/// </summary>
		/// <param name="result">ProgramObject情報格納先</param>
		/// <param name="label">ProgramObjectに付けられている名前</param>
		/// <param name="sequenceName">シーケンス名。使用しない場合はnull。</param>
		/// <param name="frameNo">フレーム番号</param>
		/// <returns>取得出来たらtrue 取得出来なかったらfalse</returns>
		public bool GetMeshProgramObject(out MeshProgramObject result, string label, string sequenceName=null, int frameNo=0)
		{
			result = null;
			if(sequenceName==null)
			{
				sequenceName = defaultSequenceName;
			}
			Sequence sequence;
			if(!sequences.TryGetValue(sequenceName, out sequence))
			{
				Debug.LogError("GetFrame null" + sequenceName);
				return false;
			}
			// The frame is fetched without a range check, so an out-of-range frameNo throws
			// instead of returning false.
			MeshProgramObjects objs = sequence.GetAt(frameNo).programObjects;
			// enable is false for every frame of a sequence that was read with no program-object
			// indices.
			if(!objs.enable)
			{
				Debug.LogError(sequenceName + " :: This sequence doesn't have ProgramObject.");
				return false;
			}
			if(!objs.programObjects.ContainsKey(label))
			{
				Debug.LogError(sequenceName + " :: This sequence doesn't have a program object for the label." + label);
				return false;
			}
			result = objs.programObjects[label];
			return true;
		}
		
		/// <summary>
		/// アニメーションの指定したフレームのラベルを取得します。
		/// </summary>
		/// <param name="result">ラベル格納先</param>
		/// <param name="sequenceName">シーケンス名。使用しない場合はnull。</param>
		/// <param name="frameNo">フレーム番号</param>
		/// <returns>取得出来たらtrue 取得出来なかったらfalse</returns>
		public bool GetMeshEvent(out string[] result, string sequenceName=null, int frameNo=0)
		{
			result = null;
			if(sequenceName==null)
			{
				sequenceName = defaultSequenceName;
			}
			Sequence sequence;
			if(!sequences.TryGetValue(sequenceName, out sequence))
			{
				Debug.LogError("GetFrame null" + sequenceName);
				return false;
			}
			result = sequence.GetAt(frameNo).events;
			return true;
		}
		
		/// <summary>
		/// アニメーションのデフォルトシーケンス名を上書きします。
		/// </summary>
		/// <param name="name">デフォルトのシーケンス名</param>
		public void SetDefaultSequenceName(string name)
		{
			// The name is not checked against the sequences, so an unknown name makes later
			// null-name lookups fail.
			if(name != null)
			{
				defaultSequenceName = name;
			}
		}

		// Private Methods ------------------

		/// <summary>
		/// 文字列配列を取得する
		/// </summary>
		/// <returns>文字列リスト。</returns>
		private List<string> ReadStringArray(BinaryReader reader)
		{
			var result = new List<string>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				result.Add(reader.ReadString());
			}
			return result;
		}
		
		/// <summary>
		/// key@valueの組を取得する
		/// まとめて辞書で取得したいがなかったので、文字列に変換
		/// そのため、**@**|**@**のような形になります
		/// </summary>
		/// <returns>key@valueの文字列。</returns>
		private string ReadStringPairs(BinaryReader reader)
		{
			// Each pair is two length-prefixed BinaryReader strings, key first; zero pairs give an
			// empty string.
			string result = string.Empty;
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				if(i != 0)
				{
					result += "|";
				}
				result += reader.ReadString() + "@" + reader.ReadString();
			}
			return result;
		}
		
		/// <summary>
		/// Vector2配列を取得する
		/// </summary>
		/// <returns>Vector2リスト。</returns>
		private List<Vector2> ReadVector2Array(BinaryReader reader)
		{
			List<Vector2> result = new List<Vector2>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				// Each element is two Single values, x then y; the Vector3 and Color readers below
				// follow the same pattern with three and four values.
				result.Add(new Vector2(reader.ReadSingle(), reader.ReadSingle()));
			}
			return result;
		}

		/// <summary>
		/// Vector3配列を取得する
		/// </summary>
		/// <returns>Vector3リスト</returns>
		private List<Vector3> ReadVector3Array(BinaryReader reader)
		{
			List<Vector3> result = new List<Vector3>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				result.Add(new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));
			}
			return result;
		}

		/// <summary>
		/// Color配列を取得する
		/// </summary>
		/// <returns>Colorリスト</returns>
		private List<Color> ReadColorArray(BinaryReader reader)
		{
			List<Color> result = new List<Color>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				var r = reader.ReadSingle();
				var g = reader.ReadSingle();
				var b = reader.ReadSingle();
				var a = reader.ReadSingle();
				result.Add(new Color(r, g, b, a));
			}
			return result; 
		}
		
		/// <summary>
		/// バウンドをVector3配列のインデックスを使用して、取得する。
		/// </summary>
		/// <returns>バウンド配列</returns>
		private List<Bounds> ReadBoundsArray(BinaryReader reader, List<Vector3> vec3)
		{
			List<Bounds> result = new List<Bounds>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				// Both Int32 values index vec3: the first gives the center and the second the
				// size, per the Bounds(center, size) constructor.
				result.Add(new Bounds(vec3[reader.ReadInt32()], vec3[reader.ReadInt32()]));
			}
			return result;
		}
		
		/// <summary>
		/// メッシュを各インデックスを使用して、取得する。
		/// 取得したメッシュの配列を返す
		/// </summary>
		/// <returns>メッシュの配列</returns>
		private List<MeshInfo2> ReadMeshArray(BinaryReader reader, MeshTable table)
		{
			List<MeshInfo2> result = new List<MeshInfo2>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				var mesh = new MeshInfo2();
				result.Add(mesh);
				// Only ids are stored here; ReadIndexMeshInfo resolves them against this table
				// when a sequence picks the mesh.
				mesh.table = table;
				mesh.verticesId = reader.ReadInt32();
				mesh.uvId = reader.ReadInt32();
				mesh.uv2Id = reader.ReadInt32();
				mesh.colorsId = reader.ReadInt32();
				mesh.normalsId = reader.ReadInt32();
				mesh.trianglesId = reader.ReadInt32();
				// 一応boundsのID取得してるけど意味なし
				reader.ReadInt32();
			}
			return result;
		}

		/// <summary>
		/// int配列を取得します
		/// </summary>
		/// <returns>int配列</returns>
		private List<int> ReadInts(BinaryReader reader)
		{
			List<int> result = new List<int>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				result.Add(reader.ReadInt32());
			}
			return result;
		}

		/// <summary>
		/// int配列配列を取得する
		/// </summary>
		/// <returns>int配列配列</returns>
		private List<int[]> ReadIntArray(BinaryReader reader)
		{
			List<int[]> result = new List<int[]>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				// Each inner array carries its own Int32 count, so lengths can differ; these
				// arrays are later used as triangle index lists.
				result.Add(ReadInts(reader).ToArray());
			}
			return result;
		}
		
		/// <summary>
		/// 指定された配列からIDで指定された見つけて格納する。
		/// </summary>
		/// <param name="src">指定配列。</param>
		/// <returns>見つけたものを格納した、リスト</returns>
		private List<T> ReadIndex<T>(BinaryReader reader, List<T> src)
		{
			List<T> result = new List<T>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				int id = reader.ReadInt32();
				// An id outside src makes the List indexer throw, which ends the whole parse.
				result.Add(src[id]);
			}
			return result;
		}
		
		/// <summary>
		/// 指定された配列からIDで指定された見つけて格納する。
		/// </summary>
		/// <param name="src">指定配列。</param>
		/// <returns>見つけたものを格納した、リスト</returns>
		private List<MeshInfo> ReadIndexMeshInfo(BinaryReader reader, List<MeshInfo2> src, int textureLayer)
		{
			List<MeshInfo> result = new List<MeshInfo>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				int id = reader.ReadInt32();
				MeshInfo info = new MeshInfo();
				// Except for a shifted uv2, these are the table's own array instances, so MeshInfo
				// entries built from the same ids share them.
				info.vertices = src[id].table.vec3Array[src[id].verticesId];
				info.uv = src[id].table.vec2Array[src[id].uvId];
				info.uv2 = src[id].table.vec2Array[src[id].uv2Id];
				info.color = src[id].table.colorArray[src[id].colorsId];
				info.normals = src[id].table.vec3Array[src[id].normalsId];
				
				// -1 means no layer. Otherwise each uv2 y is raised by the layer, e.g. layer 2
				// turns (0.5, 0.25) into (0.5, 2.25). The shift is made on a copy, so the table's
				// array stays unchanged for other meshes.
				if(textureLayer != -1)
				{
					var uv2 = (Vector2[])info.uv2.Clone();
					for(int j=0; j<uv2.Length; j++)
					{
						uv2[j].y += textureLayer;
					}
					info.uv2 = uv2;
				}
				
				info.triangles = src[id].table.intArray[src[id].trianglesId];
				
				// Null or empty arrays get four zeroed entries. The zeroed uv2 is set after the
				// layer shift and so is not shifted.
				if( info.vertices==null || info.vertices.Length<=0 )
				{
					info.vertices = new Vector3[4]{
						Vector3.zero,
						Vector3.zero,
						Vector3.zero,
						Vector3.zero
					};
				}
				if( info.uv==null || info.uv.Length<=0 )
				{
					info.uv = new Vector2[4]{
						Vector2.zero,
						Vector2.zero,
						Vector2.zero,
						Vector2.zero
					};
				}
				if( info.uv2==null || info.uv2.Length<=0 )
				{
					info.uv2 = new Vector2[4]{
						Vector2.zero,
						Vector2.zero,
						Vector2.zero,
						Vector2.zero
					};
				}
				if( info.color==null || info.color.Length<=0 )
				{
					info.color = new Color[4]{
						new Color(0, 0, 0, 0),
						new Color(0, 0, 0, 0),
						new Color(0, 0, 0, 0),
						new Color(0, 0, 0, 0)
					};
				}
				if( info.normals==null || info.normals.Length<=0 )
				{
					info.normals = new Vector3[4]{
						Vector3.zero,
						Vector3.zero,
						Vector3.zero,
						Vector3.zero
					};
				}
				if( info.triangles==null || info.triangles.Length<=0 )
				{
					// The fallback draws vertices 0, 1 and 2 once in each winding order.
					info.triangles = new int[6]{
						0, 1, 2,
						2, 1, 0,
					};
				}
				result.Add(info);
			}
			return result;
		}

		/// <summary>
		/// IDで指定された配列を見つけて格納する。
		/// 格納されている配列の配列を返す。
		/// </summary>
		/// <returns>設定された配列の配列</returns>
		private List<T[]> ReadIndexArray<T>(BinaryReader reader, List<T> src)
		{
			List<T[]> result = new List<T[]>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				// Each entry is its own ReadIndex list, so the arrays can have different lengths.
				result.Add(ReadIndex(reader, src).ToArray());
			}
			return result;
		}
		
		/// <summary>
		/// MeshProgramObject情報を取得する。
		/// </summary>
		/// <returns>MeshProgramObject</returns>
		private List<MeshProgramObject> ReadMeshProgramObject(BinaryReader reader)
		{
			List<MeshProgramObject> result = new List<MeshProgramObject>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				// Each record is two Int32 values followed by eight Single values, passed to the
				// constructor in read order.
				int meshId = reader.ReadInt32();
				int matId = reader.ReadInt32();
				float ux = reader.ReadSingle();
				float uy = reader.ReadSingle();
				float uz = reader.ReadSingle();
				float rx = reader.ReadSingle();
				float ry = reader.ReadSingle();
				float rz = reader.ReadSingle();
				float sx = reader.ReadSingle();
				float sy = reader.ReadSingle();
				result.Add(new MeshProgramObject( meshId, matId, ux, uy, uz, rx, ry, rz, sx, sy ));
			}
			return result;
		}

		/// <summary>
		/// MeshProgramObjectの辞書配列を取得する。
		/// 取得したものをリスト配列にする
		/// </summary>
		/// <returns>MeshProgramObjectの辞書のリスト</returns>
		private List<Dictionary<string, MeshProgramObject>> ReadMeshProgramObjectArray(BinaryReader reader, List<MeshProgramObject> pObj)
		{
			List<Dictionary<string, MeshProgramObject>> result = new List<Dictionary<string, MeshProgramObject>>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				Dictionary<string, MeshProgramObject> dict = new Dictionary<string, MeshProgramObject>();
				for(int j=0, n=reader.ReadInt32(); j<n; j++)
				{
					var key = reader.ReadString();
					var id = reader.ReadInt32();
					// A repeated key within one dictionary keeps the last id read.
					dict[key] = pObj[id];
				}
				result.Add(dict);
			}
			return result;
		}

		/// <summary>
		/// 指定された配列からIDで指定された見つけて格納する。
		/// </summary>
		/// <returns>見つけたものを格納した、リスト</returns>
		private List<Dictionary<string, MeshProgramObject>> ReadMeshProgramObjectIndex(BinaryReader reader, List<Dictionary<string, MeshProgramObject>> pObjArray)
		{
			List<Dictionary<string, MeshProgramObject>> result = new List<Dictionary<string, MeshProgramObject>>();
			for(int i=0, l=reader.ReadInt32(); i<l; ++i)
			{
				int id = reader.ReadInt32();
				// Dictionaries are reused by reference, so frames that pick the same id share one
				// dictionary.
				result.Add(pObjArray[id]);
			}
			return result;
		}
		
		// Private Member
		private int frameRate;
		private Dictionary<string, Sequence> sequences;
		private string defaultSequenceName;
		
		/// <summary>
		/// シーケンスの(ほぼ)全ての情報
		/// </summary>
		public class Sequence
		{
			/// <summary>
			/// Frame number that the last frame's next points back to.
			/// </summary>
			public int loopTo;
			public List<FrameInfo> frames;
			
			/// <summary>
			/// Sequenceの実体を生成する
			/// </summary>
			/// <param name="meshes">読み込むメッシュ</param>
			/// <param name="events">読み込むイベント配列</param>
			/// <param name="pObjects">読み込むプログラムオブジェクト配列</param>
			/// <param name="loopTo">ループ地点のフレーム番号</param>
			public Sequence(List<MeshInfo> meshes, List<string[]> events, List<Dictionary<string, MeshProgramObject>> pObjects, int loopTo)
			{
				frames = new List<FrameInfo>();
				FrameInfo current = null;
				bool pObjExist	= true;
				// An empty program-object list marks the whole sequence as having none. Otherwise
				// pObjects, like events, is indexed by frame number and needs at least one entry
				// per mesh.
				if(pObjects.Count <= 0)
				{
					pObjExist	= false;
				}
				
				for(int i=0; i<meshes.Count; i++)
				{
					var frame				= new FrameInfo();
					frame.meshInfo			= meshes[i];
					frame.events			= events[i];
					if(pObjExist)
					{
						frame.programObjects.enable	= true;
						frame.programObjects.programObjects	= pObjects[i];
					}
					else
					{
						frame.programObjects.enable	= false;
					}
					frame.frameNumber		= i;
					frames.Add(frame);
					if(current != null)
						current.next		= frame;
					current = frame;
				}
				if(current != null)
					current.next = frames[loopTo];
				this.loopTo = loopTo;
			}
			
			public FrameInfo GetAt(int frameNo)
			{
				// No wrap or clamp is applied; the index must be in 0..Count-1.
				return frames[frameNo];
			}
			
			public int Count
			{
				get { return frames.Count; }
			}
		}
	}
}
