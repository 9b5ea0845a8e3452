// Stand-in for the 3D host application's API (the XSI namespace): the host can't run here, so
// this holds only the members the plug-in calls, plus what a host needs to hand it vertices.
using System;
using System.Collections.Generic;

namespace XSI
{
    public enum siClassID
    {
        siUnknownID,
        siVertexID
    }

    public class CString
    {
        private readonly string m_text;

        public CString(string text)
        {
            m_text = text;
        }

        public override string ToString()
        {
            return m_text;
        }
    }

    public class CRef
    {
        public virtual siClassID GetClassID()
        {
            return siClassID.siUnknownID;
        }
    }

    public class Vertex : CRef
    {
        private readonly MATH.CVector3 m_position = new MATH.CVector3();

        public Vertex(MATH.CVector3 position)
        {
            m_position.Copy(position);
        }

        public override siClassID GetClassID()
        {
            return siClassID.siVertexID;
        }

        public void GetPosition(MATH.CVector3 position)
        {
            position.Copy(m_position);
        }
    }

    public class CRefArray
    {
        private readonly List<CRef> m_items = new List<CRef>();

        public int Count
        {
            get { return m_items.Count; }
        }

        public void Add(CRef item)
        {
            m_items.Add(item);
        }

        public CRef GetItem(int index)
        {
            return m_items[index];
        }
    }

    public class Application
    {
        // The host's log is standard output here.
        public void LogMessage(string message)
        {
            Console.WriteLine(message);
        }
    }

    public class PluginRegistrar
    {
        public CString Name { get; private set; }

        public void PutName(CString name)
        {
            Name = name;
        }
    }
}

namespace XSI.MATH
{
    public class CVector3
    {
        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        public CVector3()
        {
        }

        public CVector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        // this = a - b
        public void Sub(CVector3 a, CVector3 b)
        {
            X = a.X - b.X;
            Y = a.Y - b.Y;
            Z = a.Z - b.Z;
        }

        public void Copy(CVector3 v)
        {
            X = v.X;
            Y = v.Y;
            Z = v.Z;
        }

        public static double Dot(CVector3 a, CVector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }
    }
}
