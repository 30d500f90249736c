// Stand-in for the DAE_Solbetia Collada (.dae) loader script: reads the positions, normals, uvs and triangles of the file's first <mesh> into a Mesh.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class DAE_Solbetia
{
	// daeText is the file's contents; null when it holds no readable mesh.
	public Mesh LoadDAE(string daeText)
	{
		try
		{
			XElement mesh = XDocument.Parse(daeText).Descendants().First(e => e.Name.LocalName == "mesh");
			Dictionary<string, (float[] data, int stride)> sources = new Dictionary<string, (float[], int)>();
			foreach (XElement s in kids(mesh, "source"))
			{
				XElement accessor = s.Descendants().FirstOrDefault(e => e.Name.LocalName == "accessor");
				float[] data = numbers(kids(s, "float_array").First()).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
				sources["#" + (string)s.Attribute("id")] = (data, accessor == null ? 3 : (int)accessor.Attribute("stride"));
			}
			XElement vertices = kids(mesh, "vertices").First();
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			foreach (XElement prim in mesh.Elements().Where(e => e.Name.LocalName == "triangles" || e.Name.LocalName == "polylist"))
			{
				// VERTEX stands for the <vertices> inputs (POSITION, maybe NORMAL) at its offset; only the first of each semantic is read.
				List<(string semantic, int offset, string source)> inputs = new List<(string, int, string)>();
				foreach (XElement input in kids(prim, "input"))
				{
					int offset = (int)input.Attribute("offset");
					if ((string)input.Attribute("semantic") == "VERTEX")
						inputs.AddRange(kids(vertices, "input").Select(v => ((string)v.Attribute("semantic"), offset, (string)v.Attribute("source"))));
					else
						inputs.Add(((string)input.Attribute("semantic"), offset, (string)input.Attribute("source")));
				}
				int stride = inputs.Max(i => i.offset) + 1;
				inputs = inputs.GroupBy(i => i.semantic).Select(g => g.First()).ToList();
				int[] p = numbers(kids(prim, "p").First()).Select(int.Parse).ToArray();
				int corners = p.Length / stride;
				XElement vcount = kids(prim, "vcount").FirstOrDefault();
				IEnumerable<int> polygons = vcount != null ? numbers(vcount).Select(int.Parse) : Enumerable.Repeat(3, corners / 3);
				int first = verts.Count;
				for (int k = 0; k < corners; k++)
					foreach ((string semantic, int offset, string source) in inputs)
					{
						(float[] d, int st) = sources[source];
						int i = p[k * stride + offset] * st;
						if (semantic == "POSITION") verts.Add(new Vector3(d[i], d[i + 1], d[i + 2]));
						else if (semantic == "NORMAL") norms.Add(new Vector3(d[i], d[i + 1], d[i + 2]));
						else if (semantic == "TEXCOORD") uvs.Add(new Vector2(d[i], d[i + 1]));
					}
				foreach (int n in polygons)
				{
					for (int j = 1; j < n - 1; j++)
						tris.AddRange(new[] { first, first + j, first + j + 1 });
					first += n;
				}
			}
			Mesh m = new Mesh();
			m.vertices = verts.ToArray();
			if (norms.Count == verts.Count) m.normals = norms.ToArray();
			if (uvs.Count == verts.Count) m.uv = uvs.ToArray();
			m.triangles = tris.ToArray();
			m.RecalculateBounds();
			return m;
		}
		catch (Exception e)
		{
			Debug.LogError("DAE load failed: " + e.Message);
			return null;
		}
	}

	static IEnumerable<XElement> kids(XElement e, string name)
	{
		return e.Elements().Where(c => c.Name.LocalName == name);
	}

	static string[] numbers(XElement e)
	{
		return e.Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
	}
}
