using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Terrain_AutoDDS
{
    /// <summary>
    /// The terrain's tile cache: reads the terrain folders named by Config.Terrain, keeps what is known of every node
    /// (altitude range, heightmap file), and streams the tiles that WorldModule displays into texture arrays, one slice
    /// per node (slice 0 holds the no-data tiles, shown where a node has no slice). Files are read by worker threads,
    /// images are decoded and copied into the arrays on the main thread, a few tiles per frame.
    ///
    /// Files:
    /// - Tile folders (mntDataPath: heightmaps, rgbDataPath: colour, tagDataPath: classification): one file per quadtree
    ///   node, named after the node ("0", "02", "0213", ...: digits 0 = NW, 1 = SW, 2 = NE, 3 = SE) with any extension
    ///   (0213.raw, 0213.png). Files with other names are ignored.
    /// - Heightmap tile: raw little-endian UInt16, row by row, first row north, first column west. Either 67x67 samples
    ///   (the node's 65x65 samples with a one-sample border taken from its neighbours; metres = value / 6 - 1000) or the
    ///   legacy 65x65 samples (metres = value - 1000). The side comes from the file size (8978 or 8450 bytes), read on
    ///   the no-data heightmap or else on the first heightmap tile; every heightmap tile has that side.
    /// - Colour and classification tiles: PNG or JPEG images, all of one size within a folder (that of the no-data
    ///   colour tile, or else of the folder's first tile). A tile of another size is shown as no data.
    /// - mntNodataFilePath: a heightmap tile as above; rgbNodataFilePath: a colour tile as above. Without them, no data is
    ///   flat ground at 0 m and transparent black.
    /// - Min/max file (minmaxfilepath): text, one line per node "<node> <min metres> <max metres>", separated by spaces,
    ///   tabs, ';' or ','; decimals with '.'; empty lines and lines starting with '#' are skipped. A node with a heightmap
    ///   tile but no line has an unknown range (-1000) until its tile is streamed, which sets it.
    /// - Data file (dataFilePath): one PNG or JPEG image over the whole terrain (forest and water masks), bound as _Data.
    /// </summary>
    public class WorldCacheManager
    {
        /// <summary>
        /// A 67x67 file is the 65x65 node plus a one-sample border: 67*67*2 = 8978 bytes. The
        /// legacy 65x65 file is 65*65*2 = 8450 bytes.
        /// </summary>
        private const int cSide = 67;
        private const int cLegacySide = 65;
        /// <summary>
        /// Slice 0 is reserved for no data, which leaves 511 slices for nodes.
        /// </summary>
        private const int cSliceCount = 512;
        private const int cDefaultImageSide = 256;
        /// <summary>
        /// Min/max parsing yields once every 20000 lines, so a large file is spread over frames.
        /// </summary>
        private const int cMinMaxLinesPerFrame = 20000;

        public int mntSideSize;
        public Texture2DArray heightmapTextureArray;
        public Texture2DArray rgbTextureArray;
        public Texture2DArray tagTextureArray;
        public Texture2D dataText;
        public bool isReady;
        public float minAltitude;
        public float maxAltitude;
        public Dictionary<string, NodeStaticData> nodeStaticDataDict = new Dictionary<string, NodeStaticData>();
        /// <summary>
        /// Holds either the node's heightmap bytes or the shared no-data array. The entry is
        /// removed when the node loses its slice.
        /// </summary>
        public Dictionary<string, byte[]> nodeStreamedElevationDataDict = new Dictionary<string, byte[]>();
        /// <summary>
        /// A node missing from this map has no slice and is drawn from slice 0.
        /// </summary>
        public Dictionary<string, int> ident2texarrayMapper = new Dictionary<string, int>();

        private readonly string mMinMaxFilePath;
        private readonly string mMntDataPath;
        private readonly string mRgbDataPath;
        private readonly string mTagDataPath;
        private readonly byte[] mNoDataHeights;
        private readonly Color32[] mNoDataColors;
        private readonly Color32[] mEmptyTags;
        private Dictionary<string, string> mRgbPaths = new Dictionary<string, string>();
        private Dictionary<string, string> mTagPaths = new Dictionary<string, string>();
        private bool mAltitudeKnown;

        /// <summary>
        /// The owner of each slice, where null means free. Index 0 is never assigned.
        /// </summary>
        private readonly string[] mSliceOwners = new string[cSliceCount];
        /// <summary>
        /// The cycle in which each slice was last displayed; eviction picks the oldest.
        /// </summary>
        private readonly int[] mSliceLastUse = new int[cSliceCount];
        private int mCycle;
        private HashSet<string> mActiveNodes = new HashSet<string>();
        private readonly List<string> mRequests = new List<string>();
        /// <summary>
        /// Worker threads read this field. PrepareThreads replaces it, so it must only run after
        /// WaitForRequestedData reports RequestedDataRetrieved.
        /// </summary>
        private ConcurrentQueue<Tile> mPendingTiles = new ConcurrentQueue<Tile>();
        private readonly ConcurrentQueue<Tile> mRetrievedTiles = new ConcurrentQueue<Tile>();
        /// <summary>
        /// Each worker decrements this once its queue is empty; the main thread reads it with
        /// Volatile.Read.
        /// </summary>
        private int mRunningThreads;
        private bool mTexturesChanged;

        /// <summary>
        /// A node's files, then their bytes once a worker thread has read them.
        /// </summary>
        private class Tile
        {
            public string node;
            public string heightPath;
            public string colorPath;
            public string tagPath;
            public byte[] heights;
            public byte[] colors;
            public byte[] tags;
        }

        public WorldCacheManager(string pMinMaxFilePath, string pMntDataPath, string pRgbDataPath, string pTagDataPath,
                                 string pMntNodataFilePath, string pRgbNodataFilePath, string pDataFilePath)
        {
            mMinMaxFilePath = pMinMaxFilePath;
            mMntDataPath = pMntDataPath;
            mRgbDataPath = pRgbDataPath;
            mTagDataPath = pTagDataPath;

            // The side is detected from the no-data heightmap, or else from the first node file in
            // the folder. Any other size is logged and 67 is kept.
            string lHeightSample = File.Exists(pMntNodataFilePath) ? pMntNodataFilePath : FirstTile(pMntDataPath);
            mntSideSize = cSide;
            if (lHeightSample != null)
            {
                long lLength = new FileInfo(lHeightSample).Length;
                if (lLength == cLegacySide * cLegacySide * 2)
                {
                    mntSideSize = cLegacySide;
                }
                else if (lLength != cSide * cSide * 2)
                {
                    Debug.LogError("Heightmap " + lHeightSample + " has " + lLength + " bytes, neither 67x67 nor 65x65 UInt16: 67x67 assumed");
                }
            }

            mNoDataHeights = File.Exists(pMntNodataFilePath) ? File.ReadAllBytes(pMntNodataFilePath) : null;
            // A no-data file that is missing or of the wrong size becomes flat ground, so every
            // slice write has the exact byte count.
            if (mNoDataHeights == null || mNoDataHeights.Length != mntSideSize * mntSideSize * 2)
            {
                mNoDataHeights = FlatHeights();
            }
            // R16 matches the 2-byte UInt16 samples, so SetPixelData copies file bytes as they
            // are.
            heightmapTextureArray = new Texture2DArray(mntSideSize, mntSideSize, cSliceCount, TextureFormat.R16, false);
            heightmapTextureArray.filterMode = FilterMode.Point;
            heightmapTextureArray.wrapMode = TextureWrapMode.Clamp;

            Texture2D lNoDataImage = LoadImage(pRgbNodataFilePath);
            Texture2D lColorSample = lNoDataImage != null ? lNoDataImage : LoadImage(FirstTile(pRgbDataPath));
            int lWidth = lColorSample != null ? lColorSample.width : cDefaultImageSide;
            int lHeight = lColorSample != null ? lColorSample.height : cDefaultImageSide;
            // With no no-data colour tile, a zeroed Color32 array gives transparent black. It is
            // sized from the sample tile, or 256x256 if there is none.
            mNoDataColors = lNoDataImage != null ? lNoDataImage.GetPixels32() : new Color32[lWidth * lHeight];
            if (lColorSample != null)
            {
                // Only the sample's size and pixels were needed; the no-data image is destroyed
                // too, since its pixels are already copied.
                Object.Destroy(lColorSample);
            }
            rgbTextureArray = new Texture2DArray(lWidth, lHeight, cSliceCount, TextureFormat.RGBA32, false);
            rgbTextureArray.filterMode = FilterMode.Bilinear;
            rgbTextureArray.wrapMode = TextureWrapMode.Clamp;

            // The tag array exists only when the tag folder does. Otherwise tagTextureArray stays
            // null and every tag step is skipped.
            if (!string.IsNullOrEmpty(pTagDataPath) && Directory.Exists(pTagDataPath))
            {
                Texture2D lTagSample = LoadImage(FirstTile(pTagDataPath));
                if (lTagSample != null)
                {
                    // Tags take their size from the tag folder; without a readable tile they keep
                    // the colour size.
                    lWidth = lTagSample.width;
                    lHeight = lTagSample.height;
                    Object.Destroy(lTagSample);
                }
                mEmptyTags = new Color32[lWidth * lHeight];
                tagTextureArray = new Texture2DArray(lWidth, lHeight, cSliceCount, TextureFormat.RGBA32, false);
                tagTextureArray.filterMode = FilterMode.Point;
                tagTextureArray.wrapMode = TextureWrapMode.Clamp;
            }

            if (!string.IsNullOrEmpty(pDataFilePath))
            {
                dataText = LoadImage(pDataFilePath);
                if (dataText != null)
                {
                    dataText.filterMode = FilterMode.Bilinear;
                    dataText.wrapMode = TextureWrapMode.Clamp;
                }
                else
                {
                    Debug.LogError("Terrain data file could not be read: " + pDataFilePath);
                }
            }
        }

        /// <summary>
        /// Lists the tile folders, reads the min/max file, fills the no-data slice, then sets isReady.
        /// </summary>
        public IEnumerator BuildStaticData()
        {
            Dictionary<string, string> lHeightPaths = ListTiles(mMntDataPath);
            // The yields spread the directory scans over separate frames.
            yield return null;
            mRgbPaths = ListTiles(mRgbDataPath);
            if (tagTextureArray != null)
            {
                mTagPaths = ListTiles(mTagDataPath);
            }
            yield return null;

            if (!string.IsNullOrEmpty(mMinMaxFilePath) && File.Exists(mMinMaxFilePath))
            {
                int lLineCount = 0;
                foreach (string lLine in File.ReadLines(mMinMaxFilePath))
                {
                    // Passing the heightmap listing lets each parsed node record its tile path.
                    ReadMinMaxLine(lLine, lHeightPaths);
                    if (++lLineCount % cMinMaxLinesPerFrame == 0)
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                Debug.LogWarning("Terrain min/max file not found: " + mMinMaxFilePath);
            }

            // Nodes with a heightmap but no min/max line get the unknown range until their tile is
            // streamed.
            foreach (KeyValuePair<string, string> lTile in lHeightPaths)
            {
                if (!nodeStaticDataDict.ContainsKey(lTile.Key))
                {
                    nodeStaticDataDict.Add(lTile.Key, new NodeStaticData(NodeStaticData.cUnknownAltitude, NodeStaticData.cUnknownAltitude, lTile.Value));
                }
            }

            // Slice 0 is written once, before isReady. TakeSlice starts at 1, so it is never
            // overwritten.
            WriteSlice(0, mNoDataHeights, mNoDataColors, mEmptyTags);
            UpdateTextureArray();
            isReady = true;
        }

        /// <summary>
        /// Notes the nodes to display and picks those whose files must be read. Nothing to read: TexturesReady.
        /// </summary>
        public WorldModuleState PrepareRequests(List<string> pNodes)
        {
            // A new cycle number stamps the slices still in use, so they are not evicted this
            // cycle.
            ++mCycle;
            mActiveNodes = new HashSet<string>(pNodes);
            mRequests.Clear();

            int lMapped = 0;
            foreach (string lNode in mActiveNodes)
            {
                int lSlice;
                if (ident2texarrayMapper.TryGetValue(lNode, out lSlice))
                {
                    mSliceLastUse[lSlice] = mCycle;
                    ++lMapped;
                }
                else if (HasTileOnDisk(lNode))
                {
                    // A node with no file in any folder is never requested and shows slice 0.
                    mRequests.Add(lNode);
                }
            }

            // Room is 511 minus the active nodes already mapped. For example, 500 mapped leaves
            // room for 11 requests. Nodes dropped here are requested again on a later call while
            // still active.
            int lRoom = cSliceCount - 1 - lMapped;
            if (mRequests.Count > lRoom)
            {
                // mActiveNodes is a HashSet, so which requests get dropped follows its enumeration
                // order.
                mRequests.RemoveRange(lRoom, mRequests.Count - lRoom);
            }

            // When nothing needs reading, the thread steps are skipped.
            return mRequests.Count == 0 ? WorldModuleState.TexturesReady : WorldModuleState.ReadyToRequest;
        }

        /// <summary>
        /// Queues the requested nodes' files for the worker threads.
        /// </summary>
        public WorldModuleState PrepareThreads()
        {
            mPendingTiles = new ConcurrentQueue<Tile>();
            foreach (string lNode in mRequests)
            {
                Tile lTile = new Tile();
                lTile.node = lNode;
                NodeStaticData lStatic;
                // With no recorded heightmap file, heightPath stays null and the node gets the
                // no-data heights.
                if (nodeStaticDataDict.TryGetValue(lNode, out lStatic) && lStatic.heightmapExistsOnDisk)
                {
                    lTile.heightPath = lStatic.hPath;
                }
                // TryGetValue leaves colorPath and tagPath null for nodes with no file.
                mRgbPaths.TryGetValue(lNode, out lTile.colorPath);
                mTagPaths.TryGetValue(lNode, out lTile.tagPath);
                mPendingTiles.Enqueue(lTile);
            }
            return WorldModuleState.ThreadsReady;
        }

        /// <summary>
        /// Starts pThreadCount worker threads that read the queued files.
        /// </summary>
        public WorldModuleState LaunchThreads(int pThreadCount)
        {
            // At least one thread always runs, so mRunningThreads reaches 0 even with an empty
            // queue.
            int lCount = Math.Max(1, pThreadCount);
            // The count is set before any thread starts, so a quick worker cannot bring it to 0
            // early.
            mRunningThreads = lCount;
            for (int i = 0; i < lCount; ++i)
            {
                Thread lThread = new Thread(ReadPendingTiles);
                // Background threads do not keep the process alive at exit.
                lThread.IsBackground = true;
                lThread.Start();
            }
            return WorldModuleState.ThreadsLaunched;
        }

        public WorldModuleState WaitForRequestedData()
        {
            return Volatile.Read(ref mRunningThreads) == 0 ? WorldModuleState.RequestedDataRetrieved : WorldModuleState.WaitingForRequestedData;
        }

        /// <summary>
        /// Copies at most pMaxTiles read tiles into the texture arrays; TexturesReady once all are in.
        /// </summary>
        public WorldModuleState MakeTexturesFromRetrievedData(int pMaxTiles)
        {
            int lMade = 0;
            Tile lTile;
            // At least one tile is made per call, even when pMaxTiles is 0 or negative.
            while (lMade < Math.Max(1, pMaxTiles) && mRetrievedTiles.TryDequeue(out lTile))
            {
                MakeTextures(lTile);
                ++lMade;
            }
            // RequestedDataRetrieved means tiles remain, so call again on a later frame.
            return mRetrievedTiles.IsEmpty ? WorldModuleState.TexturesReady : WorldModuleState.RequestedDataRetrieved;
        }

        /// <summary>
        /// Uploads the slices written since the last call.
        /// </summary>
        public void UpdateTextureArray()
        {
            // Apply uploads whole arrays, so it is skipped when no slice changed. MakeTextures
            // does not call it.
            if (!mTexturesChanged)
            {
                return;
            }
            heightmapTextureArray.Apply();
            rgbTextureArray.Apply();
            if (tagTextureArray != null)
            {
                tagTextureArray.Apply();
            }
            mTexturesChanged = false;
        }

        private void ReadPendingTiles()
        {
            Tile lTile;
            while (mPendingTiles.TryDequeue(out lTile))
            {
                // A missing or unreadable file comes back null, and the tile falls back to no
                // data.
                lTile.heights = ReadFile(lTile.heightPath);
                lTile.colors = ReadFile(lTile.colorPath);
                lTile.tags = ReadFile(lTile.tagPath);
                // Decoding and texture writes stay on the main thread, since Unity objects cannot
                // be used from worker threads.
                mRetrievedTiles.Enqueue(lTile);
            }
            // The decrement comes after the last enqueue, so a count of 0 means every read tile is
            // queued.
            Interlocked.Decrement(ref mRunningThreads);
        }

        private void MakeTextures(Tile pTile)
        {
            int lSlice = TakeSlice();
            // -1 means every slice belongs to an active node. The tile is dropped and the node
            // keeps showing slice 0.
            if (lSlice < 0)
            {
                return;
            }

            byte[] lHeights = pTile.heights;
            // A heightmap of the wrong size is treated as missing.
            if (lHeights != null && lHeights.Length != mNoDataHeights.Length)
            {
                Debug.LogError("Heightmap " + pTile.heightPath + " has " + lHeights.Length + " bytes instead of " + mNoDataHeights.Length);
                lHeights = null;
            }
            Color32[] lColors = DecodeTile(pTile.colors, rgbTextureArray, pTile.colorPath);
            Color32[] lTags = tagTextureArray != null ? DecodeTile(pTile.tags, tagTextureArray, pTile.tagPath) : null;

            WriteSlice(lSlice, lHeights ?? mNoDataHeights, lColors ?? mNoDataColors, lTags ?? mEmptyTags);
            mSliceOwners[lSlice] = pTile.node;
            mSliceLastUse[lSlice] = mCycle;
            ident2texarrayMapper[pTile.node] = lSlice;
            // The array is stored by reference, with no copy.
            nodeStreamedElevationDataDict[pTile.node] = lHeights ?? mNoDataHeights;
            // Only a real heightmap can set the altitude range.
            if (lHeights != null)
            {
                LearnAltitudeRange(pTile.node, lHeights);
            }
        }

        /// <summary>
        /// A free slice, or the least recently used one of a node no longer displayed; -1 if none.
        /// </summary>
        private int TakeSlice()
        {
            int lBest = -1;
            // The scan starts at 1, so slice 0 keeps the no-data tile.
            for (int i = 1; i < cSliceCount; ++i)
            {
                if (mSliceOwners[i] == null)
                {
                    return i;
                }
                // Only slices of nodes not displayed this cycle can be evicted. The oldest stamp
                // wins, and ties go to the lowest index.
                if (!mActiveNodes.Contains(mSliceOwners[i]) && (lBest < 0 || mSliceLastUse[i] < mSliceLastUse[lBest]))
                {
                    lBest = i;
                }
            }
            // lBest is never 0 here, so this test is the same as lBest >= 0.
            if (lBest > 0)
            {
                // The evicted node falls back to slice 0 until it is requested again.
                ident2texarrayMapper.Remove(mSliceOwners[lBest]);
                nodeStreamedElevationDataDict.Remove(mSliceOwners[lBest]);
                mSliceOwners[lBest] = null;
            }
            return lBest;
        }

        private void WriteSlice(int pSlice, byte[] pHeights, Color32[] pColors, Color32[] pTags)
        {
            // The byte count must equal mntSideSize squared times 2; callers only pass arrays of
            // that length.
            heightmapTextureArray.SetPixelData(pHeights, 0, pSlice);
            rgbTextureArray.SetPixels32(pColors, pSlice);
            if (tagTextureArray != null)
            {
                tagTextureArray.SetPixels32(pTags, pSlice);
            }
            mTexturesChanged = true;
        }

        private bool HasTileOnDisk(string pNode)
        {
            NodeStaticData lStatic;
            return (nodeStaticDataDict.TryGetValue(pNode, out lStatic) && lStatic.heightmapExistsOnDisk)
                || mRgbPaths.ContainsKey(pNode)
                || mTagPaths.ContainsKey(pNode);
        }

        private void ReadMinMaxLine(string pLine, Dictionary<string, string> pHeightPaths)
        {
            string lLine = pLine.Trim();
            if (lLine.Length == 0 || lLine[0] == '#')
            {
                return;
            }

            // "0213;120.5,480" and "0213 120.5 480" both give node 0213, min 120.5 and max 480.
            string[] lParts = lLine.Split(new char[] { ' ', '\t', ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            float lMin;
            float lMax;
            if (lParts.Length != 3 || !IsNodeName(lParts[0])
                || !float.TryParse(lParts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lMin)
                || !float.TryParse(lParts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out lMax))
            {
                Debug.LogError("Syntax error in min/max file " + mMinMaxFilePath + ": " + pLine);
                return;
            }

            string lPath;
            // lPath stays null when the node has no heightmap tile.
            pHeightPaths.TryGetValue(lParts[0], out lPath);
            // The node range is widened to whole metres (120.5 becomes 120, 480.2 becomes 481),
            // while the global range keeps the exact floats.
            nodeStaticDataDict[lParts[0]] = new NodeStaticData((int)Math.Floor(lMin), (int)Math.Ceiling(lMax), lPath);
            IncludeAltitudes(lMin, lMax);
        }

        /// <summary>
        /// Sets the altitude range of a node that had none from its streamed heightmap.
        /// </summary>
        private void LearnAltitudeRange(string pNode, byte[] pHeights)
        {
            NodeStaticData lStatic;
            // Only a listed node whose range is still unknown learns one. A range read from the
            // min/max file is never replaced.
            if (!nodeStaticDataDict.TryGetValue(pNode, out lStatic) || lStatic.maxAltitude != NodeStaticData.cUnknownAltitude)
            {
                return;
            }

            float lMin = float.MaxValue;
            float lMax = float.MinValue;
            // Two bytes per sample. BitConverter uses the machine's byte order, which matches the
            // little-endian files on little-endian hosts.
            for (int i = 0; i < pHeights.Length; i += 2)
            {
                float lMetres = ToMetres(BitConverter.ToUInt16(pHeights, i));
                lMin = Math.Min(lMin, lMetres);
                lMax = Math.Max(lMax, lMetres);
            }
            lStatic.minAltitude = (int)Math.Floor(lMin);
            lStatic.maxAltitude = (int)Math.Ceiling(lMax);
            IncludeAltitudes(lMin, lMax);
        }

        private void IncludeAltitudes(float pMin, float pMax)
        {
            // The first range sets both bounds; later ranges can only widen them.
            minAltitude = mAltitudeKnown ? Math.Min(minAltitude, pMin) : pMin;
            maxAltitude = mAltitudeKnown ? Math.Max(maxAltitude, pMax) : pMax;
            mAltitudeKnown = true;
        }

        private float ToMetres(ushort pValue)
        {
            // For 67 samples, 6000 gives 0 m and 12000 gives 1000 m, with a span of -1000 to
            // 9922.5 m. For 65 samples, 1000 gives 0 m.
            return mntSideSize == cSide ? pValue / 6f - 1000f : pValue - 1000f;
        }

        /// <summary>
        /// A heightmap at 0 m.
        /// </summary>
        private byte[] FlatHeights()
        {
            // These values give 0 m: 6000 / 6 - 1000 = 0 and 1000 - 1000 = 0.
            ushort lZero = (ushort)(mntSideSize == cSide ? 6000 : 1000);
            byte[] lHeights = new byte[mntSideSize * mntSideSize * 2];
            for (int i = 0; i < lHeights.Length; i += 2)
            {
                // The low byte comes first, as in the files: 6000 = 0x1770 is written 0x70, 0x17.
                lHeights[i] = (byte)(lZero & 0xff);
                lHeights[i + 1] = (byte)(lZero >> 8);
            }
            return lHeights;
        }

        /// <summary>
        /// The pixels of an image tile, if it decodes to the array's size.
        /// </summary>
        private static Color32[] DecodeTile(byte[] pBytes, Texture2DArray pArray, string pPath)
        {
            if (pBytes == null)
            {
                return null;
            }

            Color32[] lPixels = null;
            // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded image.
            Texture2D lTexture = new Texture2D(2, 2);
            if (!lTexture.LoadImage(pBytes))
            {
                Debug.LogError("Terrain tile could not be decoded: " + pPath);
            }
            else if (lTexture.width != pArray.width || lTexture.height != pArray.height)
            {
                Debug.LogError("Terrain tile " + pPath + " is " + lTexture.width + "x" + lTexture.height + " instead of " + pArray.width + "x" + pArray.height);
            }
            else
            {
                lPixels = lTexture.GetPixels32();
            }
            // The texture is destroyed in every case; the pixels, if any, are already copied.
            Object.Destroy(lTexture);
            return lPixels;
        }

        private static Texture2D LoadImage(string pPath)
        {
            if (string.IsNullOrEmpty(pPath) || !File.Exists(pPath))
            {
                return null;
            }
            Texture2D lTexture = new Texture2D(2, 2);
            if (!lTexture.LoadImage(File.ReadAllBytes(pPath)))
            {
                Debug.LogError("Image could not be decoded: " + pPath);
                Object.Destroy(lTexture);
                return null;
            }
            return lTexture;
        }

        private static byte[] ReadFile(string pPath)
        {
            if (pPath == null)
            {
                return null;
            }
            // Read errors are logged and turned into null, so one bad file does not stop the
            // worker thread.
            try
            {
                return File.ReadAllBytes(pPath);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Terrain tile could not be read: " + pPath + " (" + e.Message + ")");
                return null;
            }
        }

        private static Dictionary<string, string> ListTiles(string pFolder)
        {
            Dictionary<string, string> lTiles = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(pFolder) || !Directory.Exists(pFolder))
            {
                if (!string.IsNullOrEmpty(pFolder))
                {
                    Debug.LogWarning("Terrain folder not found: " + pFolder);
                }
                return lTiles;
            }
            foreach (string lFile in Directory.EnumerateFiles(pFolder))
            {
                string lNode = Path.GetFileNameWithoutExtension(lFile);
                if (IsNodeName(lNode))
                {
                    // Files sharing a node name with different extensions collapse to one entry,
                    // and the last one enumerated wins.
                    lTiles[lNode] = lFile;
                }
            }
            return lTiles;
        }

        private static string FirstTile(string pFolder)
        {
            if (string.IsNullOrEmpty(pFolder) || !Directory.Exists(pFolder))
            {
                return null;
            }
            // "First" follows the file system's enumeration order.
            return Directory.EnumerateFiles(pFolder).FirstOrDefault(lFile => IsNodeName(Path.GetFileNameWithoutExtension(lFile)));
        }

        private static bool IsNodeName(string pName)
        {
            // A node name must start with '0' and use only the digits 0 to 3. "0213" passes, while
            // "1" and "024" do not.
            if (pName.Length == 0 || pName[0] != '0')
            {
                return false;
            }
            foreach (char lChar in pName)
            {
                if (lChar < '0' || lChar > '3')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
