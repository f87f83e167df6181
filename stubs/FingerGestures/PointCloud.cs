// Stand-in for the point-cloud gesture recogniser of the FingerGestures plugin
// (PointCloudRegognizer, PointCloudGesture, PointCloudGestureTemplate). It records what the
// pointer draws (mouse button 0, through the stand-in Input), and on release
// matches the drawn cloud against the templates with the $P point-cloud method (resample, scale,
// translate, greedy cloud distance); a match is handed to OnCustomGesture(PointCloudGesture) of
// every component on the same GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PointCloudGestureTemplate : ScriptableObject
{
	List<PointCloudRegognizer.Point> m_Points = new List<PointCloudRegognizer.Point>();
	List<PointCloudRegognizer.Point> m_Building;

	public List<PointCloudRegognizer.Point> Points { get { return m_Points; } }

	public void BeginPoints() { m_Building = new List<PointCloudRegognizer.Point>(); }

	public void AddPoint(int stroke, float x, float y)
	{
		m_Building.Add(new PointCloudRegognizer.Point(stroke, new Vector2(x, y)));
	}

	public void EndPoints()
	{
		m_Points = m_Building;
		m_Building = null;
	}
}

public class PointCloudGesture
{
	public PointCloudGestureTemplate RecognizedTemplate;
	public float MatchScore;
	public float MatchDistance;
}

public class PointCloudRegognizer : MonoBehaviour
{
	public class Point
	{
		public int StrokeId;
		public Vector2 Position;
		public Point(int strokeId, Vector2 position) { StrokeId = strokeId; Position = position; }
	}

	// Points in the normalised clouds; the largest cloud distance that still counts as a match;
	// the smallest pointer move, in pixels, that records a new point.
	public int NormalizedPointCount = 32;
	public float MaxMatchDistance = 3.5f;
	public float MinDistanceBetweenSamples = 5f;

	List<PointCloudGestureTemplate> m_Templates = new List<PointCloudGestureTemplate>();
	List<float[]> m_NormalizedTemplates = new List<float[]>();
	List<Point> m_Drawn = new List<Point>();
	bool m_Drawing;

	public int Count { get { return m_Templates.Count; } }

	public void AddTemplate(PointCloudGestureTemplate template)
	{
		m_Templates.Add(template);
		m_NormalizedTemplates.Add(template != null ? Normalize(template.Points) : null);
	}

	public void CleanTemplates()
	{
		m_Templates.Clear();
		m_NormalizedTemplates.Clear();
	}

	public List<Point> getPoints(int index) { return m_Templates[index] != null ? m_Templates[index].Points : null; }

	void Update()
	{
		if (Input.GetMouseButton(0))
		{
			Vector3 pos = Input.mousePosition;
			if (!m_Drawing) { m_Drawing = true; m_Drawn.Clear(); }
			Point last = m_Drawn.Count > 0 ? m_Drawn[m_Drawn.Count - 1] : null;
			if (last == null || Dist(last.Position.x, last.Position.y, pos.x, pos.y) >= MinDistanceBetweenSamples)
				m_Drawn.Add(new Point(0, new Vector2(pos.x, pos.y)));
		}
		else if (m_Drawing)
		{
			m_Drawing = false;
			Recognize();
		}
	}

	void Recognize()
	{
		if (m_Drawn.Count < 2 || m_Templates.Count == 0) return;
		float[] cloud = Normalize(m_Drawn);
		int best = -1;
		float bestDistance = float.MaxValue;
		for (int i = 0; i < m_NormalizedTemplates.Count; i++)
		{
			if (m_NormalizedTemplates[i] == null) continue;
			float d = GreedyCloudMatch(cloud, m_NormalizedTemplates[i]);
			if (d < bestDistance) { bestDistance = d; best = i; }
		}
		if (best < 0 || bestDistance > MaxMatchDistance) return;

		PointCloudGesture gesture = new PointCloudGesture();
		gesture.RecognizedTemplate = m_Templates[best];
		gesture.MatchDistance = bestDistance;
		gesture.MatchScore = 1f - bestDistance / MaxMatchDistance;
		foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
		{
			MethodInfo method = behaviour.GetType().GetMethod("OnCustomGesture", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
			                                                  null, new Type[] { typeof(PointCloudGesture) }, null);
			if (method != null) method.Invoke(behaviour, new object[] { gesture });
		}
	}

	static float Dist(float ax, float ay, float bx, float by)
	{
		float dx = bx - ax, dy = by - ay;
		return (float)Math.Sqrt(dx * dx + dy * dy);
	}

	// Resamples the strokes to NormalizedPointCount evenly spaced points, scales the cloud to a
	// unit box (keeping its proportions) and moves its centroid to the origin. Result: x0,y0,x1,y1...
	float[] Normalize(List<Point> points)
	{
		if (points == null || points.Count < 2) return null;
		int n = NormalizedPointCount;
		float length = 0f;
		for (int i = 1; i < points.Count; i++)
			if (points[i].StrokeId == points[i - 1].StrokeId)
				length += Dist(points[i - 1].Position.x, points[i - 1].Position.y, points[i].Position.x, points[i].Position.y);
		float interval = length / (n - 1);

		List<float> xs = new List<float>(), ys = new List<float>();
		List<int> ids = new List<int>();
		foreach (Point p in points) { xs.Add(p.Position.x); ys.Add(p.Position.y); ids.Add(p.StrokeId); }
		float[] r = new float[n * 2];
		int count = 1;
		r[0] = xs[0]; r[1] = ys[0];
		float acc = 0f;
		for (int i = 1; i < xs.Count && count < n; i++)
		{
			if (ids[i] != ids[i - 1]) continue;
			float d = Dist(xs[i - 1], ys[i - 1], xs[i], ys[i]);
			if (interval > 0f && acc + d >= interval)
			{
				float t = (interval - acc) / d;
				float qx = xs[i - 1] + t * (xs[i] - xs[i - 1]), qy = ys[i - 1] + t * (ys[i] - ys[i - 1]);
				r[count * 2] = qx; r[count * 2 + 1] = qy; count++;
				xs.Insert(i, qx); ys.Insert(i, qy); ids.Insert(i, ids[i]);
				acc = 0f;
			}
			else acc += d;
		}
		for (; count < n; count++) { r[count * 2] = xs[xs.Count - 1]; r[count * 2 + 1] = ys[ys.Count - 1]; }

		float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
		for (int i = 0; i < n; i++)
		{
			minX = Math.Min(minX, r[i * 2]); maxX = Math.Max(maxX, r[i * 2]);
			minY = Math.Min(minY, r[i * 2 + 1]); maxY = Math.Max(maxY, r[i * 2 + 1]);
		}
		float size = Math.Max(maxX - minX, maxY - minY);
		if (size <= 0f) size = 1f;
		float cx = 0f, cy = 0f;
		for (int i = 0; i < n; i++)
		{
			r[i * 2] = (r[i * 2] - minX) / size; r[i * 2 + 1] = (r[i * 2 + 1] - minY) / size;
			cx += r[i * 2]; cy += r[i * 2 + 1];
		}
		cx /= n; cy /= n;
		for (int i = 0; i < n; i++) { r[i * 2] -= cx; r[i * 2 + 1] -= cy; }
		return r;
	}

	// Tries about sqrt(n) starting points in both directions and keeps the smallest distance.
	static float GreedyCloudMatch(float[] a, float[] b)
	{
		int n = a.Length / 2;
		int step = Math.Max(1, (int)Math.Floor(Math.Pow(n, 0.5)));
		float min = float.MaxValue;
		for (int i = 0; i < n; i += step)
			min = Math.Min(min, Math.Min(CloudDistance(a, b, i), CloudDistance(b, a, i)));
		return min;
	}

	// Matches each point of a, from start on, to the nearest unmatched point of b; earlier
	// matches weigh more.
	static float CloudDistance(float[] a, float[] b, int start)
	{
		int n = a.Length / 2;
		bool[] matched = new bool[n];
		float sum = 0f;
		int i = start;
		do
		{
			int index = -1;
			float min = float.MaxValue;
			for (int j = 0; j < n; j++)
			{
				if (matched[j]) continue;
				float d = Dist(a[i * 2], a[i * 2 + 1], b[j * 2], b[j * 2 + 1]);
				if (d < min) { min = d; index = j; }
			}
			matched[index] = true;
			float weight = 1f - ((i - start + n) % n) / (float)n;
			sum += weight * min;
			i = (i + 1) % n;
		} while (i != start);
		return sum;
	}
}
