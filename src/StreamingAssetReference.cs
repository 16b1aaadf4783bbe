/*
 * Keeps a serialized path, hidden from the Inspector and empty at first, and gives back the part
 * after its last "StreamingAssets/" segment; ToString returns that same relative part.
 */
using UnityEngine;
using System;

[Serializable]
public class StreamingAssetReference
{
		const string StreamingAssetsString = "StreamingAssets/";

		[HideInInspector, SerializeField]
		private string path;

		public StreamingAssetReference ()
		{
				path = string.Empty;
		}

		public string FullPath
		{
				get{ return path; }
		}

		public string StreamingAssetPath {
				get {
						return GetStreamingAssetPath (path);
				}
		}

		public override string ToString ()
		{
				return StreamingAssetPath;
		}

		static string GetStreamingAssetPath (string assetPath)
		{
				string relativePath = string.Empty;
				if (assetPath.Contains (StreamingAssetsString)) {
						// LastIndexOf picks the last marker, so "Assets/StreamingAssets/a/b.txt"
						// gives "a/b.txt", while a path with no marker gives an empty string.
						int index = assetPath.LastIndexOf (StreamingAssetsString) + StreamingAssetsString.Length;
						relativePath = assetPath.Remove (0, index);
				}
				return relativePath;
		}
}
