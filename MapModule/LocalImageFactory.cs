using System;
using System.Collections;
using System.IO;
using System.Drawing;
using de.lorvetor.belvatra.interfaces;

namespace de.lorvetor.belvatra.modules.map
{
    #region LocalImageFactory

    /// <summary>
    /// Builds a Tree from the tile files in scalesPath/scale and returns the tiles that intersect a
    /// queried rectangle.
    /// </summary>
    public class LocalImageFactory : IImageFactory
	{
		// the tree with all map objects
        private Tree m_tree;
        // the path to scales
        private string m_scalesPath;
        // the current code for the map
        private string m_currentScale;
        // the current CMPP
        private double m_currentCMPP;
        private IConfiguration m_config;
        private int m_mapOffsetX;
        private int m_mapOffsetY;

        // default constructor
        public LocalImageFactory(IConfiguration config)
        {
            // -1 means no CMPP is known until a scale with at least one matching tile is loaded.
            m_currentCMPP = -1;
            m_tree = null;
            m_config = config;
            m_scalesPath = m_config.GetValueAsString("maps", "scalesPath");
            m_mapOffsetX = m_config.GetValueAsInt32("correction", "mapOffset_x");
            m_mapOffsetY = m_config.GetValueAsInt32("correction", "mapOffset_y");
            // Every configuration value is read before ClearDocument.
            m_config.ClearDocument();
        }
        #region Implementation of the IImageFactory Interface

        /// <summary>
        /// Sets a new Scale. The scale must be a String like "100" for 1:100 scale
        /// </summary>
        /// <param name="newScale">a scale like "100" for 1:100 scale</param>
        public void SetScale(string newScale)
        {
            // set new variables
            m_currentCMPP = -1;
            // Reset first; if the new directory holds no matching tile, CMPP stays -1.
            m_tree = null;
            m_currentScale = newScale;

            // create new tree
            CreateNewTree();
        }

		/// <summary>
		/// Creates a new tree from the given image set and scale
		/// </summary>
        private void CreateNewTree()
        {
			// check if values are not empty
            if((m_currentScale != null))
            {
				// create the tree object
                m_tree = new Tree(m_currentScale);
				// ge the path to image data of the actual scale
                string path = Path.Combine(m_scalesPath, m_currentScale);

				// query for all files in this directory
                string[] files = Directory.GetFiles(path);
                // Map.AddMapObject needs the tiles in name order
                Array.Sort(files);
                string[] splittedFileName, splittedMap;
                string fileName, map;
                bool firstCMPPSet = false;

                // read information from image files
                int id = 0;
                for(int i = 0; i < files.Length; i++)
                {
                    // Drops the directory and its separator: "s/100/a_4500000_5300000_1000.png"
                    // becomes "a_4500000_5300000_1000.png".
                    fileName = files[i].Replace(path, "");
                    fileName = fileName.Remove(0, 1);
                    // Only the text before the first dot counts, and it must split into exactly
                    // four parts; other files are skipped.
                    splittedMap = fileName.Split('.');
                    map = splittedMap[0];
                    splittedFileName = map.Split('_');
                    if(splittedFileName.Length == 4)
                    {
                        // generate all informations from file name
						Rectangle rect = new Rectangle(Convert.ToInt32(splittedFileName[1]) - m_mapOffsetX, Convert.ToInt32(splittedFileName[2]) - m_mapOffsetY, Convert.ToInt32(splittedFileName[3]), Convert.ToInt32(splittedFileName[3]));
                        // Ids count matching tiles only, from 0, in sorted order.
                        m_tree.AddEntry(new TreeEntry(id++, rect, files[i]));

                        // calculate CMPP with the first file in the directory (others should have the same cmpp)
                        if(!firstCMPPSet)
                        {
                            Bitmap tempImage = new Bitmap(files[i]);
                            // CMPP = tile side / pixel width, e.g. 1000 / 500 px = 2; only the
                            // first tile is opened, the others are taken to match.
                            m_currentCMPP = ((double)Convert.ToInt32(splittedFileName[3]) / tempImage.Width);
                            // Frees the image right after reading its width.
                            tempImage.Dispose();
                            m_tree.SetCMPP(m_currentCMPP);
                            firstCMPPSet = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// gets the current CMPP
        /// </summary>
        /// <returns>cmpp</returns>
        public double GetCMPP()
        {
            return m_currentCMPP;
        }

        /// <summary>
        /// gets the current scale
        /// </summary>
        /// <returns>scale as String like "100" for 1:100</returns>
        public string GetScale()
        {
            return m_currentScale;
        }

        /// <summary>
        /// Queries for a new map by a given rectangle
        /// </summary>
        /// <param name="rect">the dimension of the map in Soldener-Coordinates</param>
        /// <returns>the map</returns>
        public Map Query(Rectangle rect)
        {
			// generate new map object
            Map newMap = new Map();
			// query for the rectangle in the tree
			TreeEntry[] results = m_tree.Query(rect);
			// add a map object for every TreeEntry found
			if(results.Length > 0)
			{
				for(int i = 0; i < results.Length; i++)
				{
					// A new Bitmap is opened from disk for each hit on every call.
					newMap.AddMapObject(new MapObject(results[i].GetId(), new Bitmap(results[i].GetFilePath()), results[i].GetRect()));
				}
			}
            return newMap;
        }
		#endregion
	}
    #endregion

    #region quadtree class
    /// <summary>
    /// Entries live in a flat list; Query tests every entry, so its cost grows with the tile count.
    /// </summary>
    public class Tree
    {
        // th all entries of the tree
        private ArrayList m_entries;
        // the CMPP of this tree
        private double m_CMPP;
        // the scale of this tree
        private string m_scale;

        /// <summary>
        /// The default constructor
        /// </summary>
        public Tree()
        {
            m_entries = new ArrayList();
            m_scale = null;
            // -1 means the CMPP is not known yet.
            m_CMPP = -1;
        }

		/// <summary>
		/// The constructor with scale
		/// </summary>
		/// <param name="scale">the scale of this tree</param>
        public Tree(string scale)
        {
            m_entries = new ArrayList();
            m_scale = scale;
            m_CMPP = -1;
        }

		/// <summary>
		/// The constructor with all values
		/// </summary>
		/// <param name="scale">the scale of this tree</param>
		/// <param name="cmpp">the cmpp of this tree</param>
        public Tree(string scale, double cmpp)
        {
            m_entries = new ArrayList();
            m_scale = scale;
            m_CMPP = cmpp;
        }
        #region public methodes
        /// <summary>
        /// Add an entry to the tree
        /// </summary>
        /// <param name="entry">entry to add</param>
        public void AddEntry(TreeEntry entry)
        {
            m_entries.Add(entry);
        }

		/// <summary>
		/// Sets a new scale for this tree 
		/// </summary>
		/// <param name="newScale">the new scale</param>
        public void SetScale(string newScale)
        {
            m_scale = newScale;
        }

		/// <summary>
		/// gets the scale of this tree
		/// </summary>
		/// <returns>the scale</returns>
        public string GetScale()
        {
            return m_scale;
        }

		/// <summary>
		/// sets a new cmpp for this tree
		/// </summary>
		/// <param name="cmpp">the new cmpp</param>
        public void SetCMPP(double cmpp)
        {
            m_CMPP = cmpp;
        }

		/// <summary>
		/// gets the cmpp for this tree
		/// </summary>
		/// <returns>the cmpp</returns>
        public double GetCMPP()
        {
            return m_CMPP;
        }

		/// <summary>
		/// clears this tree (removes all entries)
		/// </summary>
        public void Clear()
        {
            m_entries.Clear();
            m_entries = new ArrayList();
        }

		/// <summary>
		/// Queries the tree for a special rectangle. Every entry in the tree that intersects this with the rectangle
		/// is retuned.
		/// </summary>
		/// <param name="rect">the rect to query</param>
		/// <returns>all entries that intersects this with the rectangle</returns>
        public TreeEntry[] Query(Rectangle rect)
        {
			// create an array of the result
			ArrayList result = new ArrayList();
			
			// search the tree
            for(int i=0 ; i<m_entries.Count ; i++)
			{
				// intersection found
                if(((TreeEntry)m_entries[i]).GetRect().IntersectsWith(rect))
                {
					result.Add(m_entries[i]);
                }
            }
            // Hits come back in insertion order, the sorted file-name order from CreateNewTree.
            return (TreeEntry[])result.ToArray(typeof(TreeEntry));
        }

		/// <summary>
		/// prints the tree to tne log file
		/// </summary>
		/// <param name="info">is printed as additional information</param>
		/// <param name="log">the log file to print</param>
		public void PrintTree(string info, Log log)
		{
			log.Out("===========================================");
			log.Out("Printing Tree ... (Info: " + info + ")");
			log.Out("   -> Scale " + m_scale);
			log.Out("   -> CMPP " + m_CMPP);
			
			Rectangle rect;
			for(int i = 0; i < m_entries.Count; i++)
			{
				rect = ((TreeEntry)m_entries[i]).GetRect();
				log.Out("----> Entry No. " + i);
				log.Out("   |----> ID           " + ((TreeEntry)m_entries[i]).GetId());
				log.Out("   |----> Path         " + ((TreeEntry)m_entries[i]).GetFilePath());
				log.Out("   |----> X            " + rect.X);
				log.Out("   |----> Y            " + rect.Y);
				log.Out("   |----> Width        " + rect.Width);
				log.Out("   |----> Height       " + rect.Height);
				log.Out("   |----> Left         " + rect.Left);
				log.Out("   |----> Right        " + rect.Right);
				log.Out("   |----> Top          " + rect.Top);
				log.Out("   |----> Bottom       " + rect.Bottom);
				log.Out("   |----> Rect.ToString " + rect.ToString());
			}
		}
		#endregion
	}
    #endregion
	
    #region TreeEntry class
    /// <summary>
    /// contains all information of one tile as:
    ///   - id
    ///   - rectangle (soldener)
    ///   - file path of the file
    /// </summary>
    public class TreeEntry
    {
		// id of the entry
        private int m_id;
		// rectangle in GK Coordinates
        private Rectangle m_rect;
		// path to file
        private string m_filePath;
	
        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="id">is an id of the entry</param>
        /// <param name="rect">is the 'soldener' rectangle of the tile</param>
        /// <param name="filePath">is the path to the tile to exchange</param>
        public TreeEntry(int id, Rectangle rect, string filePath)
        {
            m_id = id;
			m_rect = rect;
			m_filePath = filePath;
        }

        #region getter methodes
		/// <summary>
		/// Gets the id
		/// </summary>
		/// <returns>the id</returns>
		public int GetId()
		{
			return m_id;
		}
		
		/// <summary>
		/// Gets the rect
		/// </summary>
		/// <returns>the rect</returns>
		public Rectangle GetRect()
		{
			return m_rect;
		}
		
		/// <summary>
		/// Gets the file path
		/// </summary>
		/// <returns>the file path</returns>
		public string GetFilePath()
		{
			return m_filePath;
		}
		#endregion
    }
    #endregion
}
