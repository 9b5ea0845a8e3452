// Plays the host's part: loads the plug-in, hands it vertices and runs each of its jobs.
using System;
using polygon_planar_filler;
using XSI;
using Math = XSI.MATH;

static Vertex vertex(double x, double y, double z)
{
    return new Vertex(new Math.CVector3(x, y, z));
}

static CRefArray refs(params CRef[] items)
{
    CRefArray array = new CRefArray();
    foreach (CRef item in items)
    {
        array.Add(item);
    }
    return array;
}

PluginRegistrar registrar = new PluginRegistrar();
Console.WriteLine("XSILoadPlugin: " + algo.XSILoadPlugin(registrar) + ", registered as " + registrar.Name);

CRefArray points = refs(vertex(0, 0, 0), vertex(1, 0, 0), vertex(0, 0, 0));
Console.WriteLine("countPolyBones: " + algo.countPolyBones(points));

// Each entry pairs a vertex of the first mesh with one of the second: (0,0,0) shows up once on
// each side, (1,0,0) twice on the first side and once on the second.
object[] pairs =
{
    refs(vertex(0, 0, 0), vertex(0, 0, 0)),
    refs(vertex(1, 0, 0), vertex(1, 0, 0)),
    refs(vertex(1, 0, 0), vertex(2, 0, 0))
};
Console.WriteLine("compareMeshes: " + algo.compareMeshes(pairs, new object[0]));

object[] candidates = { refs(vertex(0, 0, 0)), refs(vertex(5, 0, 0)), refs(vertex(8, 0, 0)) };
Console.WriteLine("findNearestPoint: " + algo.findNearestPoint(refs(vertex(10, 0, 0)), candidates, new Math.CVector3(1, 0, 0)));

Console.WriteLine("reportProgress: " + algo.reportProgress("progress", 3, 2, 1));
Console.WriteLine("MyDic.IsValid: " + new MyDic(vertex(0, 0, 0)).IsValid() + " for a vertex, " + new MyDic(new CRef()).IsValid() + " for a bare reference");
