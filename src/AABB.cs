/*
 * Builds an axis-aligned box from points and from the eight corners of rotated Unity Bounds. It
 * keeps per-axis min and max vectors and copies them into a Bounds that GetBounds returns.
 * AddPoint is where both are updated, AddBounds feeds it rotated corners, and SetRotatedSize
 * overwrites only the copied size.
 */
using UnityEngine;

public class AABB
{
    Vector3 m_kMin;
    Vector3 m_kMax;
    Bounds m_kBounds;

    public AABB()
    {
        Empty();
        m_kBounds = new Bounds();
    }
    public void Empty()
    {
        // Min starts at float.MaxValue and max at float.MinValue, the most negative float, so the
        // first AddPoint sets both; adding (1,2,3) after Empty gives min = max = (1,2,3). The
        // stored Bounds stays as it was until the next AddPoint.
        m_kMin.x = m_kMin.y = m_kMin.z = float.MaxValue;
        m_kMax.x = m_kMax.y = m_kMax.z = float.MinValue;
    }

    public Bounds GetBounds()
    {
        return m_kBounds;
    }

    public void AddPoint(Vector3 kPoint)
    {
        if (kPoint.x < m_kMin.x)
            m_kMin.x = kPoint.x;
        if (kPoint.x > m_kMax.x)
            m_kMax.x = kPoint.x;

        if (kPoint.y < m_kMin.y)
            m_kMin.y = kPoint.y;
        if (kPoint.y > m_kMax.y)
            m_kMax.y = kPoint.y;

        if (kPoint.z < m_kMin.z)
            m_kMin.z = kPoint.z;
        if (kPoint.z > m_kMax.z)
            m_kMax.z = kPoint.z;

        m_kBounds.SetMinMax(m_kMin, m_kMax);
    }

    public void AddBounds(Vector3 kPosition, Bounds kBounds, Quaternion kApplyRotation)
    {
        Vector3 kPoints = new Vector3();
        for (int i = 0; i < 8; ++i)
        {
            // Corners are taken relative to kPosition and rotated about it, so the box grows in
            // that shifted frame. i < 4 picks the top face and i % 4 picks the four x/z sign
            // pairs.
            kPoints = kBounds.center - kPosition;

            //Y position
            if (i < 4)
            {
                kPoints.y += (kBounds.size.y * 0.5f);
            }
            else
            {
                kPoints.y -= (kBounds.size.y * 0.5f);
            }

            //XZ position
            switch (i % 4)
            {
                case 0:
                    kPoints.x += (kBounds.size.x * 0.5f);
                    kPoints.z += (kBounds.size.z * 0.5f);
                    break;

                case 1:
                    kPoints.x += (kBounds.size.x * 0.5f);
                    kPoints.z -= (kBounds.size.z * 0.5f);
                    break;


                case 2:
                    kPoints.x -= (kBounds.size.x * 0.5f);
                    kPoints.z += (kBounds.size.z * 0.5f);
                    break;


                case 3:
                    kPoints.x -= (kBounds.size.x * 0.5f);
                    kPoints.z -= (kBounds.size.z * 0.5f);
                    break;
            }

            kPoints = kApplyRotation * kPoints;
            AddPoint(kPoints);
        }
    }

    public void SetRotatedSize(Vector3 kSize)
    {
        // Setting size on a Bounds keeps its center; the next AddPoint replaces this size through
        // SetMinMax.
        m_kBounds.size = kSize;
    }
}
