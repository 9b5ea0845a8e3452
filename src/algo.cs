/*
 * Logs a position-by-position comparison of two vertex sets and counts distinct vertex positions,
 * inside an XSI plug-in that only registers its name on load. compareMeshes reads each element of
 * its first array as a reference array. Item 0 of each element feeds one position tally and item 1
 * feeds another, both keyed by formatted coordinates. It then cross-checks the two tallies and
 * logs shared positions and positions whose counts differ. findNearestPoint is called during the
 * tallying pass to pick a point by dot product, and countPolyBones uses the same keying on a
 * single array. Every message goes through reportProgress, which writes to the shared static
 * Application's log.
 */
using System;
using System.Collections.Generic;
using XSI;
using Math = XSI.MATH;

namespace polygon_planar_filler
{
    public partial class algo
    {
        public static CString PLUGIN_NAME { get; } = new CString("poly_planer_filer");
        /// <summary>
        /// Created once for the class and shared by every reportProgress call for logging.
        /// </summary>
        static Application application = new Application();

        /// <summary>
        /// Called by the XSI host on load; it only sets the plug-in name and reports success,
        /// registering no commands.
        /// </summary>
        public static bool XSILoadPlugin(PluginRegistrar in_reg)
        {
            in_reg.PutName(PLUGIN_NAME);
            return true;
        }

        /// <summary>
        /// Each mesh1Points element must cast to CRefArray with at least two Vertex items. Always
        /// returns 0; results appear only as log lines.
        /// </summary>
        public static int compareMeshes(object[] mesh1Points, object[] mesh2Points)
        {
            // Index of the element whose item 0 is the reference for the next findNearestPoint
            // search; it starts at 0.
            int closestPointIndex = 0;
            Math.CVector3 refPoint = new Math.CVector3(0,0,0);
            
            // Map out the points with the number of time they show up in the pool of faces
            Dictionary<string, KeyValuePair<int, Math.CVector3>> samplesMesh1 =
                new Dictionary<string, KeyValuePair<int, Math.CVector3>>();
            Dictionary<string, KeyValuePair<int, Math.CVector3>> samplesMesh2 = 
                new Dictionary<string, KeyValuePair<int, Math.CVector3>>();

            for (int i = 0; i < mesh1Points.Length; i++)
            {
                // Reset to the first tally for each element, then switched to the second when j
                // reaches 1, so item 0 and item 1 never share a dictionary.
                Dictionary<string, KeyValuePair<int, Math.CVector3>> samples = samplesMesh1;
                for (int j = 0; j < 2; j++)
                {
                    Vertex vert1Obj = (Vertex)((CRefArray)mesh1Points[i]).GetItem(j);
                    if (j == 1) samples = samplesMesh2;
                    
                    Math.CVector3 vert1 = new Math.CVector3(0,0,0);
                    vert1Obj.GetPosition(vert1);
                    
                    // For the first element refPoint ends as item 1's position, because the j=1
                    // pass overwrites the j=0 assignment; later elements never update it.
                    if (i == 0)
                    {
                        refPoint = vert1;
                    }
                    else
                    {
                        // Find the nearest point on the second mesh
                        Math.CVector3 refVec = new Math.CVector3(refPoint.X - vert1.X, refPoint.Y - vert1.Y, refPoint.Z - vert1.Z);
                        // The returned index only becomes the reference for the next search; the
                        // position tallied below is still vert1Obj's own, read again on the next
                        // line.
                        closestPointIndex = findNearestPoint(mesh1Points[closestPointIndex], mesh1Points, refVec);
                        vert1 = new Math.CVector3(0, 0, 0);
                        vert1Obj.GetPosition(vert1);
                    }
                    
                    // Positions whose coordinates format to the same text share one entry, e.g.
                    // (1, 2.5, 0) becomes "1|2.5|0".
                    string posKey = vert1.X + "|" + vert1.Y + "|" + vert1.Z;
                    KeyValuePair<int, Math.CVector3> vertNumPair;
                    
                    // There doesn't exist a key entry for vert1 so we create one
                    if (samples.ContainsKey(posKey) == false)
                    {
                        // The first sighting of a position is stored with a count of 1.
                        vertNumPair = new KeyValuePair<int, Math.CVector3>(1, vert1);
                        samples.Add(posKey, vertNumPair);
                    }
                    else
                    {
                        // There already exists a key entry for vert1 so we update the stored value
                        vertNumPair = samples[posKey];
                        // KeyValuePair cannot be changed in place, so a new pair with the count
                        // plus one replaces the old one; a position seen twice holds count 2.
                        vertNumPair = new KeyValuePair<int, Math.CVector3>(vertNumPair.Key + 1, vert1);
                        samples[posKey] = vertNumPair;
                    }
                }
            }
            
            // Analyse the mesh1 and mesh2 dictionaries to understand where inconsistencies exist
            List<Math.CVector3> similarPositions = new List<Math.CVector3>();
            // Both branches below add a position present in both tallies, so similarPositions ends
            // up with every item-0 position that also occurs as an item-1 position, whatever the
            // counts.
            foreach (KeyValuePair<string, KeyValuePair<int, Math.CVector3>> pair1 in samplesMesh1)
            {
                // Both run off the position for the key in question and the number of times the position shows up in the pool.
                Math.CVector3 meshVert1Pos = pair1.Value.Value;
                
                foreach (KeyValuePair<string, KeyValuePair<int, Math.CVector3>> pair2 in samplesMesh2)
                {
                    // What exists in the second mesh e.g. at a given position
                    Math.CVector3 meshVert2Pos = pair2.Value.Value;
                    
                    // The position shows up the same number of times in both meshes
                    if (pair1.Value.Key == pair2.Value.Key)
                    {
                        if (meshVert1Pos.X == meshVert2Pos.X &&
                            meshVert1Pos.Y == meshVert2Pos.Y &&
                            meshVert1Pos.Z == meshVert2Pos.Z)
                        {
                            bool vertMatch = false;
                            // A linear scan keeps similarPositions free of duplicates.
                            foreach (Math.CVector3 vertexPos in similarPositions)
                            {
                                if (meshVert1Pos.X == vertexPos.X &&
                                    meshVert1Pos.Y == vertexPos.Y &&
                                    meshVert1Pos.Z == vertexPos.Z)
                                {
                                    vertMatch = true;
                                }
                            }
                            if (vertMatch == false) similarPositions.Add(meshVert1Pos);
                        }
                    }
                    // The position shows up a different number of times in each mesh
                    else
                    {
                        if (meshVert1Pos.X == meshVert2Pos.X &&
                            meshVert1Pos.Y == meshVert2Pos.Y &&
                            meshVert1Pos.Z == meshVert2Pos.Z)
                        {
                            bool vertMatch = false;
                            foreach (Math.CVector3 vertexPos in similarPositions)
                            {
                                if (meshVert1Pos.X == vertexPos.X &&
                                    meshVert1Pos.Y == vertexPos.Y &&
                                    meshVert1Pos.Z == vertexPos.Z)
                                {
                                    vertMatch = true;
                                }
                            }
                            if (vertMatch == false) similarPositions.Add(meshVert1Pos);
                            // Stops scanning samplesMesh2 for this pair1 once a match with a
                            // differing count is found; the equal-count branch keeps scanning.
                            break;
                        }
                    }
                }
            }
            foreach (Math.CVector3 vertex in similarPositions)
            {
                // One log line per shared position, e.g. "1,2,0, 0, 0, 0" once reportProgress
                // appends its three zero values.
                reportProgress((vertex.X + "," + vertex.Y + "," + vertex.Z), 0, 0, 0);
            }

            foreach (KeyValuePair<string, KeyValuePair<int, Math.CVector3>> pair1 in samplesMesh1)
            {
                Math.CVector3 meshVert1Pos = pair1.Value.Value;

                foreach (KeyValuePair<string, KeyValuePair<int, Math.CVector3>> pair2 in samplesMesh2)
                {
                    Math.CVector3 meshVert2Pos = pair2.Value.Value;

                    // Only positions present in both tallies with different counts are reported,
                    // as one line per tally giving the count and then X, Y and Z; e.g. item 0 seen
                    // twice and item 1 once at the same point gives "...1:2,..." and "...2:1,...".
                    if (pair1.Value.Key != pair2.Value.Key)
                    {
                        if (meshVert1Pos.X == meshVert2Pos.X &&
                            meshVert1Pos.Y == meshVert2Pos.Y &&
                            meshVert1Pos.Z == meshVert2Pos.Z)
                        {
                            reportProgress("bad bone at gis 1:" +
                                           pair1.Value.Key + "," +
                                           pair1.Value.Value.X + "," +
                                           pair1.Value.Value.Y + "," +
                                           pair1.Value.Value.Z, 0, 0, 0);
                            reportProgress("bad bone at gis 2:" + 
                                           pair2.Value.Key + "," + 
                                           pair2.Value.Value.X + "," + 
                                           pair2.Value.Value.Y + "," + 
                                           pair2.Value.Value.Z, 0, 0, 0);
                            break;
                        }
                    }
                }
            }

            return 0;
        }

        public static int findNearestPoint(object refPoint, object[] points, Math.CVector3 refVector)
        {
            // Only item 0 of refPoint and of each points element is read.
            Vertex refPointRef = (Vertex)(((CRefArray)refPoint).GetItem(0));
            double closestDistance = 0.0;
            double distance = 0.0;
            int pointIndex = 0;
            Math.CVector3 refPointPos = new Math.CVector3();
            refPointRef.GetPosition(refPointPos);

            for (int i = 0; i < points.Length; i++)
            {
                Vertex pointRef = (Vertex)(((CRefArray)points[i]).GetItem(0));
                Math.CVector3 pointPos = new Math.CVector3();
                pointRef.GetPosition(pointPos);
                // pointPos is overwritten with refPointPos minus the point's position, the offset
                // from the point back to the reference.
                pointPos.Sub(refPointPos, pointPos);
                // The dot product with refVector measures how far that offset runs along
                // refVector, scaled by refVector's length, so it is not a true distance.
                distance = Math.CVector3.Dot(pointPos, refVector);
                // Index 0 seeds the search whatever its sign. For example, dots -2, 5, 3, 0 move
                // the choice to index 1 and then to index 2, and 0 is skipped, so the result is 2.
                // With no positive dot the result is 0, as it is for an empty array.
                if (i == 0)
                {
                    closestDistance = distance;
                    pointIndex = 0;
                }
                else
                {
                    // Zero and negative dot products never replace the current best, so points
                    // level with or behind refVector are ignored; a start that isn't positive gives
                    // way to the first positive one.
                    if ((distance < closestDistance || closestDistance <= 0)
                        && distance > 0)
                    {
                        closestDistance = distance;
                        pointIndex = i;
                    }
                }
            }
            
            return pointIndex;
        }
        
        /// <summary>
        /// points must be a CRefArray of Vertex items. Returns the number of distinct formatted
        /// positions, so positions A, B, A give 2. The per-position counts kept in samples are not
        /// returned.
        /// </summary>
        public static int countPolyBones(object points)
        {
            Dictionary<string, KeyValuePair<Math.CVector3, int>> samples =
                new Dictionary<string, KeyValuePair<Math.CVector3, int>>();
            
            int numBones = 0;
            for (int i = 0; i < ((CRefArray)points).Count; i++)
            {
                Vertex vert1Obj = (Vertex)((CRefArray)points).GetItem(i);
                
                Math.CVector3 vert1 = new Math.CVector3(0,0,0);
                vert1Obj.GetPosition(vert1);
                
                string posKey = vert1.X + "|" + vert1.Y + "|" + vert1.Z;
                KeyValuePair<Math.CVector3, int> vertNumPair;
                
                // There doesn't exist a key entry for vert1 so we create one
                if (samples.ContainsKey(posKey) == false)
                {
                    numBones = numBones + 1;
                    
                    vertNumPair = new KeyValuePair<Math.CVector3, int>(vert1, 1);
                    samples.Add(posKey, vertNumPair);
                }
                else
                {
                    // There already exists a key entry for vert1 so we update the stored value
                    vertNumPair = samples[posKey];
                    vertNumPair = new KeyValuePair<Math.CVector3, int>(vert1, vertNumPair.Value + 1);
                    samples[posKey] = vertNumPair;
                }
            }
            
            return numBones;
        }
        
        /// <summary>
        /// Builds message followed by message3, message2 and message1, each prefixed with ", ", so
        /// ("x", 1.5, 0, 7) logs "x, 1.5, 0, 7"; iteration 0 adds nothing. Always returns 0.
        /// </summary>
        public static int reportProgress(string message, float message3, float message2, int message1)
        {
            string resultText = message;
            for (int i = 0; i < 4; i++)
            {
                if (i == 1)
                    resultText = resultText + ", " + message3;
                else if (i == 2)
                    resultText = resultText + ", " + message2;
                else if (i == 3)
                    resultText = resultText + ", " + message1;
            }

            application.LogMessage(resultText);
            return 0;
        }
    }
}
