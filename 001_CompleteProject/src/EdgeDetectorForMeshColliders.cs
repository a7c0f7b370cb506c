/*
 * Traces the outline of a shape painted into a pixel grid and returns it as closed lists of pixel
 * coordinates. OnAwake must run first, because it sets the grid and region sizes and fills the
 * static direction tables that GetRight reads. After that, pixels are marked with RenderPixel
 * between BeforeFirstRender and AfterCreateColliders. AfterCreateColliders starts at the first
 * marked pixel in the column of the last rendered pixel. It then either follows one boundary over
 * the whole grid or, with useRegions, traces inside square regions and spreads to neighbouring
 * regions where a path closes, clearing both caches at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class EdgeDetectorForMeshColliders : IColliderRasterizer {

    #region Notice
    /*
     * Algorithm [Moore-Neighbor Tracing] is used to find the shape boundary.
     */
    #endregion

    #region Firelds
    #region Consts
    //Each pixel takes this bytes amount:
    private const int bits = 1;

    //In order to avoid issues which occour on the region borders, do not actually go that far at once establishing the regions
    private const int regMargin = 1;

    /// <summary>
    /// Number of Moore neighbours around a pixel; a trace gives up after this many failed turns,
    /// which means every neighbour was empty.
    /// </summary>
    private const int neighbourLen = 8;
    #endregion

    #region Public
    /// <summary>
    /// Chooses the tracing mode in AfterCreateColliders: true traces region by region, false
    /// follows one boundary over the whole grid.
    /// </summary>
    public bool useRegions;
    #endregion
    #region Private

    //float rendered picture width and height
    private int width;
    private int height;

    //regions widths and heights
    private int regWidth;
    private int regHeight;

    //region size
    private int region;

    //Each line of Colors can be thought as an array of bytes. BitsWidth function as an array length.
    private int bitsWidth;

    //Cache, its valuse determine whether the associated pixel has been rendered
    private BitArray renderedPixels;

    //Cache, its values determine whether an associated "region" is already checked or not
    private BitArray regLut;

    //int2 points to the closest field back to the last pixel, which has been rendered
    private int lastKnownX;

    /// <summary>
    /// Scratch list that each region trace writes into. When a trace is accepted, this very list
    /// goes into the caller's result and is replaced, so it must not be touched afterwards through
    /// an older reference.
    /// </summary>
    private List<Vector3> linePointsBuffer;

    #endregion

    #endregion

    public EdgeDetectorForMeshColliders()
    {
    }

    #region Methods
    #region Public
    /// <summary>
    /// Region counts come from integer division plus one, so the regions cover a little more than
    /// the grid: width 100 with region 32 gives regWidth 4, reaching x 127. bitsWidth is the row
    /// stride into renderedPixels.
    /// </summary>
    public void OnAwake(int width, int height, int region, bool useRegions)
    {
        this.width = width;
        this.height = height;
        this.region = region;
        regWidth = width / region + 1;
        regHeight = height / region + 1;
        bitsWidth = width * bits;
        linePointsBuffer = new List<Vector3>((regWidth + regHeight) * 2 + 2);
        // The direction tables are static, so every instance writes the same values here; GetRight
        // depends on them being filled.
        InitHelperArrays();
        this.useRegions = useRegions;
    }
    /// <summary>
    /// Must run before RenderPixel, which writes into renderedPixels without allocating it. Arrays
    /// of the right size are cleared and reused, and a size change reallocates them.
    /// </summary>
    public void BeforeFirstRender()
    {
        int pixelCount = width * height * bits;
        if (renderedPixels != null && renderedPixels.Count == pixelCount)
        {
            renderedPixels.SetAll(false);
        }
        else
        {
            renderedPixels = new BitArray(pixelCount);
        }

        int regionCount = regWidth * regHeight;
        if (regLut != null && regLut.Count == regionCount)
        {
            regLut.SetAll(false);
        }
        else
        {
            regLut = new BitArray(regionCount);
        }
    }
    public void AfterCreateColliders(List<List<Vector3>> linePoints)
    {
        if (useRegions)
        {
            int startX, startY;
            // If the column holds no marked pixel, startY comes back as height; the trace from
            // there finds no set neighbour and yields no path.
            GetStartPoint(out startX, out startY);

            int startRegX = startX / region;
            int startRegY = startY / region;
            // The found pixel is added as an extra trace start, alongside the starts found on the
            // region's border.
            GetPathInRegion(startX, startY, startRegX, startRegY, linePoints);

            //Mark current region as checked
            SetReg(startRegX, startRegY);

            //Try to get path in neighbour regions
            GetPathInNeighbourRegions(startRegX, startRegY, linePoints);
        }
        else
        {
            int sx, sy;
            GetStartPoint(out sx, out sy);
            List<Vector3> points = new List<Vector3>();
            GetPath(sx, sy, points);
            // An isolated start pixel gives a single point, and two points cannot form a polygon,
            // so such results are dropped.
            if (points.Count > 2)
            {
                linePoints.Add(points);
            }
        }

        // Clearing here lets the next shape start from empty caches.
        renderedPixels.SetAll(false);
        regLut.SetAll(false);
    }

    /// <summary>
    /// x and y must lie inside the grid, because SetField does not range-check and BitArray throws
    /// outside. lastKnownX selects the column where AfterCreateColliders starts searching.
    /// </summary>
    public void RenderPixel(int x, int y)
    {
        SetField(x, y);
        lastKnownX = x;
    }

    #endregion
    #region Private
    #region Regions
    /// <summary>
    /// Visits the up to eight regions around (regX, regY). Each one is marked checked before it is
    /// traced, so no region is traced twice and the recursion ends. The search spreads only from a
    /// region where a trace closed, which keeps it along the shape's outline.
    /// </summary>
    private void GetPathInNeighbourRegions(int regX, int regY, List<List<Vector3>> linePoints)
    {
        for (int i = regX - 1, maxX = regX + 1; i <= maxX; i++)
        {
            for (int j = regY - 1, maxY = regY + 1; j <= maxY; j++)
            {
                if (i < 0 || j < 0 || i >= regWidth || j >= regHeight)
                    continue;
                if (i == regX && j == regY)
                    continue;

                if (!GetReg(i, j))
                {
                    SetReg(i, j);
                    // Passing -1, -1 means no extra start, so only the border pixels of region (i,
                    // j) are tried.
                    if (GetPathInRegion(-1, -1, i, j, linePoints))
                    {
                        GetPathInNeighbourRegions(i, j, linePoints);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Traces from every start on the region's border, plus (sx, sy) unless it is -1, -1. Each
    /// distinct closed outline with more than two points is appended to allLinePoints. Returns
    /// whether any trace closed, even when all of them were dropped as duplicates or too short.
    /// </summary>
    private bool GetPathInRegion(int sx, int sy, int regX, int regY, List<List<Vector3>> allLinePoints)
    {
        List<int4> data = new List<int4>();

        if (sx != -1 && sy != -1)
        {
            data.Add(new int4(sx, sy, 0, -1));
        }

        // accepted[j] lines up with data[j], because every pass of the loop below adds exactly one
        // entry.
        List<bool> accepted = new List<bool>();

        GetStartPointInRegion(regX, regY, data);

        bool foundAnyPath = false;
        for (int i = 0, len = data.Count; i < len; i++)
        {
            int4 d = data[i];
            linePointsBuffer.Clear();
            bool gotPath = GetPathInRegion(d, regX, regY, linePointsBuffer);
            foundAnyPath |= gotPath;

            if (gotPath && linePointsBuffer.Count > 2)
            {
                bool skip = false;
                // Several border starts can lie on the same outline. A trace that contains the
                // start pixel of an earlier accepted trace is the same outline again, so it is
                // skipped.
                for (int j = 0; j < i; j++)
                {
                    int4 d2 = data[j];
                    if (accepted[j] && linePointsBuffer.Contains(new Vector3(d2.sx, d2.sy, 0)))
                    {
                        skip = true;
                        break;
                    }
                }

                if (skip)
                {
                    accepted.Add(false);
                    continue;
                }

                accepted.Add(true);
                // The buffer now belongs to allLinePoints, so a pooled or new list must replace it
                // before the next trace clears it.
                allLinePoints.Add(linePointsBuffer);
                if (pool.Count > 0)
                {
                    linePointsBuffer = pool.Dequeue();
                }
                else
                {
                    linePointsBuffer = new List<Vector3>((regWidth + regHeight) * 2 + 2);
                }
            }
            else
            {
                accepted.Add(false);
            }
        }

        return foundAnyPath;
    }
    /// <summary>
    /// Runs a Moore-neighbour trace confined to the region's box. data is passed by value, so
    /// turning its direction leaves the caller's copy unchanged. Returns false for a -1 start or
    /// for a pixel with no set neighbour in the box. Otherwise it stops on getting back to the
    /// start, without adding the start a second time.
    /// </summary>
    private bool GetPathInRegion(int4 data, int regX, int regY, List<Vector3> linePoints)
    {
        if (data.sx == -1 || data.sy == -1)
        {
            return false;
        }

        int x = data.sx, y = data.sy;

        do
        {
            linePoints.Add(new Vector3(x, y, 0));
            int counter = 0;
            while (!GetRight(x, y, ref data.dirX, ref data.dirY, regX, regY))
            {
                if ((++counter) == neighbourLen)
                {
                    return false;
                }
            }
            x += data.dirX;
            y += data.dirY;
            // Reversing the step points the direction back at the pixel just left, so the search
            // around the new pixel begins there. Example: stepping (1,-1) from (5,5) to (6,4)
            // leaves (-1,1), so the next neighbour checked is (5,4), in direction (-1,0).
            data.dirX = -data.dirX;
            data.dirY = -data.dirY;
        }
        while (x != data.sx || y != data.sy);

        return true;
    }
    #endregion
    /// <summary>
    /// Trace over the whole picture. A start pixel with no set neighbour (or none at all) gives a
    /// single point, which the caller drops.
    /// </summary>
    private void GetPath(int sx, int sy, List<Vector3> linePoints)
    {
        // Starts pointing at the pixel above the start, which GetStartPoint found empty or off the
        // grid.
        int dirX = 0;
        int dirY = -1;
        int x = sx;
        int y = sy;
        do
        {
            linePoints.Add(new Vector3(x, y, 0));
            int counter = 0;
            while (!GetRight(x, y, ref dirX, ref dirY))
            {
                if ((++counter) == neighbourLen)
                {
                    return;
                }
            }
            x += dirX;
            y += dirY;
            dirX = -dirX;
            dirY = -dirY;
        }
        while (x != sx || y != sy);

        // Repeats the start so the list ends where it began; the region trace does not do this.
        linePoints.Add(new Vector3(sx, sy, 0));
    }
    /// <summary>
    /// ids maps a direction's hash, (dirX+1)+(dirY+1)*4, to its index in dirs. The eight indices go
    /// round the neighbours in order, starting from (0,-1). Hashes 3, 5 and 7 match no direction
    /// and stay -1. Example: (1,1) hashes to 2+8 = 10, which is index 3.
    /// </summary>
    private void InitHelperArrays()
    {
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = -1;
        }

        ids[1] = 0;
        dirs[0, 0] = 0; dirs[0, 1] = -1;

        ids[2] = 1;
        dirs[1, 0] = 1; dirs[1, 1] = -1;

        ids[6] = 2;
        dirs[2, 0] = 1; dirs[2, 1] = 0;

        ids[10] = 3;
        dirs[3, 0] = 1; dirs[3, 1] = 1;

        ids[9] = 4;
        dirs[4, 0] = 0; dirs[4, 1] = 1;

        ids[8] = 5;
        dirs[5, 0] = -1; dirs[5, 1] = 1;

        ids[4] = 6;
        dirs[6, 0] = -1; dirs[6, 1] = 0;

        ids[0] = 7;
        dirs[7, 0] = -1; dirs[7, 1] = -1;

    }

    private void SetField(int x, int y)
    {
        renderedPixels[y * bitsWidth + x * bits] = true;
    }
    private bool GetField(int x, int y)
    {
        // Off-grid coordinates read as empty, so traces can run along the grid's edge without
        // extra checks.
        if (x < 0 || x >= width || y < 0 || y >= height)
        {
            return false;
        }

        return renderedPixels[y * bitsWidth + x * bits];
    }

    private void SetReg(int x, int y)
    {
        regLut[y * regWidth + x] = true;
    }
    private bool GetReg(int x, int y)
    {
        return regLut[y * regWidth + x];
    }
    /// <summary>
    /// Scans the region's four border lines from both ends and records the first set pixel of each
    /// scan, giving up to eight starts. The box spans regX*region to (regX+1)*region inclusive, one
    /// pixel wider than a region, so neighbouring regions share a border line. Each start's
    /// direction points back at the pixel scanned just before it, which was empty.
    /// </summary>
    private void GetStartPointInRegion(int regX, int regY, List<int4> data)
    {
        int patternStartX = regX * region;
        int patternStartY = regY * region;
        int patternEndX = (regX + 1) * region + 1;
        int patternEndY = (regY + 1) * region + 1;

        //Top ===
        for (int x = patternStartX; x < patternEndX; x++)
        {
            if (GetField(x, patternStartY))
            {
                data.Add(new int4(x, patternStartY, -1, 0));
                break;
            }
        }

        //Top ===
        for (int x = patternEndX - 1; x >= patternStartX; x--)
        {
            if (GetField(x, patternStartY))
            {
                data.Add(new int4(x, patternStartY, 1, 0));
                break;
            }
        }

        //Bot ===
        for (int x = patternStartX; x < patternEndX; x++)
        {
            if (GetField(x, patternEndY - 1))
            {
                data.Add(new int4(x, patternEndY - 1, -1, 0));
                break;
            }
        }

        //Bot ===
        for (int x = patternEndX - 1; x >= patternStartX; x--)
        {
            if (GetField(x, patternEndY - 1))
            {
                data.Add(new int4(x, patternEndY - 1, 1, 0));
                break;
            }
        }

        //Left ||
        for (int y = patternStartY; y < patternEndY; y++)
        {
            if (GetField(patternStartX, y))
            {
                data.Add(new int4(patternStartX, y, 0, -1));
                break;
            }
        }

        //Left ||
        for (int y = patternEndY - 1; y >= patternStartY; y--)
        {
            if (GetField(patternStartX, y))
            {
                data.Add(new int4(patternStartX, y, 0, 1));
                break;
            }
        }

        //Right ||
        for (int y = patternStartY; y < patternEndY; y++)
        {
            if (GetField(patternEndX - 1, y))
            {
                data.Add(new int4(patternEndX - 1, y, 0, -1));
                break;
            }
        }

        //Right ||
        for (int y = patternEndY - 1; y >= patternStartY; y--)
        {
            if (GetField(patternEndX - 1, y))
            {
                data.Add(new int4(patternEndX - 1, y, 0, 1));
                break;
            }
        }
    }
    /// <summary>
    /// Scans down the column of the last rendered pixel, starting at row 0; if nothing there is
    /// set, y ends at height.
    /// </summary>
    private void GetStartPoint(out int x, out int y)
    {
        y = 0;
        x = lastKnownX;

        int height = this.height;
        while (y < height && !GetField(x, y))
        {
            y++;
        }
    }
    /// <summary>
    /// Turns the direction one step on through dirs, since (index + 9) % 8 is index + 1 wrapped. It
    /// then reports whether the neighbour there is set. The new direction is kept even when that
    /// neighbour is empty, so repeated calls walk round the pixel: (0,-1), index 0, turns to
    /// (1,-1).
    /// </summary>
    private bool GetRight(int x, int y, ref int dirX, ref int dirY)
    {
        int dirHash = (dirX + 1) + (dirY + 1) * 4;
        int dirId = (ids[dirHash] + 9) % 8;
        dirX = dirs[dirId, 0];
        dirY = dirs[dirId, 1];

        return GetField(x + dirX, y + dirY);
    }
    private bool GetLeft(int x, int y, ref int dirX, ref int dirY)
    {
        int dirHash = (dirX + 1) + (dirY + 1) * 4;
        int dirId = (ids[dirHash] + 7) % 8;
        dirX = dirs[dirId, 0];
        dirY = dirs[dirId, 1];
        return GetField(x + dirX, y + dirY);
    }
    /// <summary>
    /// Makes the same turn as the whole-grid GetRight, but neighbours outside the region's box
    /// count as empty, so the trace stays inside it.
    /// </summary>
    private bool GetRight(int x, int y, ref int dirX, ref int dirY, int regX, int regY)
    {
        int dirHash = (dirX + 1) + (dirY + 1) * 4;
        int dirId = (ids[dirHash] + 9) % 8;
        dirX = dirs[dirId, 0];
        dirY = dirs[dirId, 1];

        int newX = x + dirX;
        int newY = y + dirY;

        if (newX < regX * region || newY < regY * region ||
            newX >= (regX + 1) * region + 1 || newY >= (regY + 1) * region + 1)
        {
            return false;
        }

        return GetField(newX, newY);
    }
    #endregion
    #endregion
    #region Types

    /// <summary>
    /// One trace start: the pixel (sx, sy) and the direction the trace begins turning from.
    /// </summary>
    private struct int4
    {
        public int sx;
        public int sy;
        public int dirX;
        public int dirY;

        public int4(int sx, int sy, int dirX, int dirY)
        {
            this.sx = sx;
            this.sy = sy;
            this.dirX = dirX;
            this.dirY = dirY;
        }
    }

    #endregion

    #region Variables
    #region Static
    private static int[,] dirs = new int[8, 2];
    private static int[] ids = new int[11];
    /// <summary>
    /// Supplies the lists that replace buffers handed over as results; when it is empty, a new list
    /// is allocated instead.
    /// </summary>
    public static Queue<List<Vector3>> pool = new Queue<List<Vector3>>();
    #endregion
    #endregion
}
