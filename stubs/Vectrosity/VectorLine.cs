// Stand-in for Vectrosity (Starscene Software's line drawing for Unity): VectorLine and its enums. Keeps its points and settings; draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }
	public enum Joins { None }
	public enum EndCap { Mirror }

	public class VectorLine
	{
		public static Camera camera3D { get; private set; }
		public static int vectorLayer3D;
		// The end caps set up, by name.
		public static readonly Dictionary<string, EndCap> endCaps = new Dictionary<string, EndCap>();

		public readonly string name;
		public readonly Vector3[] points3;
		public Material material;
		public float lineWidth;
		public readonly LineType lineType;
		public readonly Joins joins;
		public readonly GameObject vectorObject;
		public string endCap;
		public int drawEnd;
		// The transform given to the last Draw3D call.
		public Transform drawTransform { get; private set; }

		public VectorLine(string lineName, Vector3[] linePoints, Material lineMaterial, float width, LineType lineType, Joins joins)
		{
			name = lineName;
			points3 = linePoints;
			material = lineMaterial;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
			drawEnd = linePoints.Length - 1;
			vectorObject = new GameObject(lineName);
			vectorObject.layer = vectorLayer3D;
		}

		public static void SetCamera3D(Camera camera) { camera3D = camera; }

		public static void SetEndCap(string name, EndCap capType, Material material, params Texture2D[] textures)
		{
			endCaps[name] = capType;
		}

		public void Draw3D(Transform transform) { drawTransform = transform; }
	}
}
