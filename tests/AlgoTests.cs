/*
 * Builds vertices through the stub host types, then runs the plug-in's jobs and the MyDic check
 * against expected values. Each vertex is wrapped in a CRefArray the way the host would pass it.
 * LogTests swaps Console.Out for a buffer, because the stub sends the host log to standard output,
 * and compares what the jobs wrote line by line.
 */
using System;
using System.IO;
using XSI;
using Xunit;
using Math = XSI.MATH;

namespace polygon_planar_filler.Tests
{
    public class AlgoTests
    {
        public static Vertex vertex(double x, double y, double z)
        {
            return new Vertex(new Math.CVector3(x, y, z));
        }

        /// <summary>
        /// Shared with LogTests, which calls these helpers through AlgoTests.
        /// </summary>
        public static CRefArray refs(params CRef[] items)
        {
            CRefArray array = new CRefArray();
            foreach (CRef item in items)
            {
                array.Add(item);
            }
            return array;
        }

        [Fact]
        public void loadRegistersThePluginName()
        {
            PluginRegistrar registrar = new PluginRegistrar();
            Assert.True(algo.XSILoadPlugin(registrar));
            Assert.Equal("poly_planer_filer", registrar.Name.ToString());
        }

        [Fact]
        public void countPolyBonesCountsEachPositionOnce()
        {
            // (1,2,3) appears twice but is expected to count once, so three vertices give 2, and
            // an empty array gives 0.
            Assert.Equal(2, algo.countPolyBones(refs(vertex(1, 2, 3), vertex(4, 5, 6), vertex(1, 2, 3))));
            Assert.Equal(0, algo.countPolyBones(refs()));
        }

        [Fact]
        public void findNearestPointMeasuresEveryEntryFromTheReference()
        {
            object[] points = { refs(vertex(0, 0, 0)), refs(vertex(5, 0, 0)), refs(vertex(8, 0, 0)) };
            // The expected index 2 is the entry at (8,0,0), the closest of 0, 5 and 8 to the
            // reference at 10 along the x direction.
            Assert.Equal(2, algo.findNearestPoint(refs(vertex(10, 0, 0)), points, new Math.CVector3(1, 0, 0)));
            // Entry 0 as its own reference starts at a zero dot product, which a positive one still beats.
            Assert.Equal(1, algo.findNearestPoint(points[0], points, new Math.CVector3(-1, 0, 0)));
        }

        [Fact]
        public void isValidOnlyForKnownReferences()
        {
            Assert.True(new MyDic(vertex(0, 0, 0)).IsValid());
            // A bare CRef reports siUnknownID in the stub, while a Vertex reports siVertexID, so
            // only the vertex is expected to be valid.
            Assert.False(new MyDic(new CRef()).IsValid());
        }
    }

    // Every test that reads the log from standard output stays in this class, so none runs at once.
    public class LogTests
    {
        /// <summary>
        /// Restoring Console.Out in finally keeps later tests writing to the real console even when
        /// job throws, such as a failing Assert inside it.
        /// </summary>
        static string[] logOf(Action job)
        {
            TextWriter original = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                job();
            }
            finally
            {
                Console.SetOut(original);
            }
            // Splitting on Environment.NewLine and dropping empty entries removes the trailing
            // line break, so the result holds one string per logged line.
            return log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void compareMeshesLogsSharedPositionsAndDifferingCounts()
        {
            object[] pairs =
            {
                AlgoTests.refs(AlgoTests.vertex(1, 2, 3), AlgoTests.vertex(1, 2, 3)),
                AlgoTests.refs(AlgoTests.vertex(4, 5, 6), AlgoTests.vertex(4, 5, 6)),
                AlgoTests.refs(AlgoTests.vertex(4, 5, 6), AlgoTests.vertex(7, 8, 9))
            };
            // The Assert on the return value runs inside the captured job, so 0 is checked while
            // output is still redirected.
            string[] log = logOf(() => Assert.Equal(0, algo.compareMeshes(pairs, new object[0])));
            // Each position found on both sides is expected once, in order; (4,5,6), seen twice on
            // the first side and once on the second, is expected to give one bad bone line per
            // side with its count.
            Assert.Equal(new[]
            {
                "1,2,3, 0, 0, 0",
                "4,5,6, 0, 0, 0",
                "bad bone at gis 1:2,4,5,6, 0, 0, 0",
                "bad bone at gis 2:1,4,5,6, 0, 0, 0"
            }, log);
        }

        [Fact]
        public void reportProgressJoinsNumbersInOrder()
        {
            // The message and the three numbers are expected as a single line, joined by commas in
            // the order they were passed.
            Assert.Equal(new[] { "msg, 3, 2, 1" }, logOf(() => algo.reportProgress("msg", 3, 2, 1)));
        }
    }
}
