/*
 * Loads a route and the files it references from one XML storage directory into objects, using one
 * XmlSerializer per document type held in static fields shared by all instances. The constructor
 * fixes the directory and builds the serializers. loadRoute then reads route.xml and, unless
 * shallowLoad is set, attaches a Context built from two vocabulary files, the POIs listed by UID
 * with locations converted by ToGK and scaled by 100, and the converted points of the track file
 * under bin. Each POI loads its content items, tried as image, then audio, then text. Failures are
 * printed and end as null entries or null results.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.IO;
using System.Text;
using de.lorvetor.belvatra.helper;
using de.lorvetor.belvatra.interfaces;

using Vocsz = de.lorvetor.belvatra.XMLImportBelmevia.Vocabulary;
using Routez = de.lorvetor.belvatra.XMLImportBelmevia.Route;
using Trackz = de.lorvetor.belvatra.XMLImportBelmevia.Track;
using Poiz = de.lorvetor.belvatra.XMLImportBelmevia.Poi;
using Textz = de.lorvetor.belvatra.XMLImportBelmevia.Content.Text;
using Imagez = de.lorvetor.belvatra.XMLImportBelmevia.Content.Image;
using Audioz = de.lorvetor.belvatra.XMLImportBelmevia.Content.Audio;
using Contentz = de.lorvetor.belvatra.XMLImportBelmevia.Content;


namespace de.lorvetor.belvatra.XMLImportBelmevia
{

  /// <summary>
  /// Main class for handling XML import ...
  /// </summary>
  internal class XMLImporter
  {
    #region CONSTS
    //////////////
    // constants
    //////////////

    static string           XMLRouteFileName = "route";
    /// <summary>
    /// This name carries its own extension; loadTrack resolves it under the bin subdirectory
    /// without adding another, giving &lt;storage&gt;bin/gpstrack.trk.
    /// </summary>
    static string           XMLBinTrackFileName = "gpstrack.trk";
    #endregion
    
    #region serializers & coord converter
    //////////////////////////////////
    // serializers and coord converter
    /////////////////////////////////
    static XmlSerializer   routeSerializer = null;
    /// <summary>
    /// These are static and built lazily by initSerializers, so every importer instance reuses the
    /// same serializers; a field left null makes the matching loader fail and return null, and for
    /// the route serializer loadRoute returns null.
    /// </summary>
    static XmlSerializer   poiSerializer = null;
    static XmlSerializer   textSerializer = null;
    static XmlSerializer   imageSerializer = null;
    static XmlSerializer   audioSerializer = null;
    static XmlSerializer   trackSerializer = null;
    static XmlSerializer   vocabularySerializer = null;
    /// <summary>
    /// Created from the configuration on the first full loadRoute and reused afterwards;
    /// processTrack depends on it already existing.
    /// </summary>
    private CoordinateConverter m_coordinateConverter = null;
    #endregion
    
    #region path management
    //////////////////////////
    // path management
    ///////////////////////
    private String PATHTOXMLSTORAGE = "";
    
	/// <summary>
	/// Strips surrounding whitespace and newlines, so a UID read from element text such as " 42\n"
	/// becomes "42" before it is used in a file name.
	/// </summary>
	public static String removeNewlines(String s)
	{
		return s.Trim().TrimEnd('\n');
	}
	/// <summary>
	/// Relies on PATHTOXMLSTORAGE ending in a separator; with storage /data/ the name route maps to
	/// /data/route.xml.
	/// </summary>
	private String getXMLPathname(String s)
	{
		return PATHTOXMLSTORAGE+removeNewlines(s)+".xml";
	}
	/// <summary>
	/// Binary media and the track live in a bin subdirectory; for storage /data/, uid 7 and .jpg
	/// this yields /data/bin/7.jpg.
	/// </summary>
	private String getBinPathname(String s, String ext)
	{
		return PATHTOXMLSTORAGE+"bin"+Path.DirectorySeparatorChar+removeNewlines(s)+ext;
	}

	/// <summary>
	/// Appends the platform separator when missing, so /data and /data/ both end up as /data/ and
	/// the path builders can concatenate directly.
	/// </summary>
	public void setPathToXMLStorage(String path)
	{
		PATHTOXMLSTORAGE = path;
		if (!PATHTOXMLSTORAGE.EndsWith(Path.DirectorySeparatorChar.ToString()))
		{
			PATHTOXMLSTORAGE += Path.DirectorySeparatorChar;
		}
	}
	#endregion
  
    /// <param name="path">path to xml directory</param>
    public XMLImporter(String path)
    {		
	    // The path must be set before anything is loaded, since every file name is built from it;
	    // serializer creation is skipped for fields an earlier instance already filled.
	    setPathToXMLStorage(path);

		initSerializers();
    }
    
    /// <summary>
    /// Everything runs in one try block, so an exception from one constructor leaves that
    /// serializer and all later ones null; the next importer construction retries only the fields
    /// still null.
    /// </summary>
    private static void initSerializers() 
    {
	    try {
		    if (routeSerializer == null)
		    {
				routeSerializer = new XmlSerializer(typeof(Routez.route));
		    }

		    if (poiSerializer == null)
		    {
				poiSerializer = new XmlSerializer(typeof(Poiz.poi));
		    }

		    if (textSerializer == null)
		    {
				textSerializer = new XmlSerializer(typeof(Textz.text));
		    }

		    if (imageSerializer == null)
		    {
				imageSerializer = new XmlSerializer(typeof(Imagez.image));
		    }

		    if (trackSerializer == null)
		    {
				trackSerializer = new XmlSerializer(typeof(Trackz.gpx));
		    }

		    if (audioSerializer == null)
		    {
				audioSerializer = new XmlSerializer(typeof(Audioz.audio));
		    }
			
			if (vocabularySerializer == null)
			{
				vocabularySerializer = new XmlSerializer(typeof(Vocsz.vocabulary));
			}

	    }
	    catch (Exception e)
	    {
		    Console.WriteLine("ERROR while creating serializers" + e + "\n--------------");
		    log += e;
	    }
    }
    
  /// <summary>
  /// Accumulates the text of serializer construction exceptions across all instances; nothing in
  /// this class reads it back.
  /// </summary>
  private static String log = "";
    
    /// <summary>
	/// original method to read the xml route file, returns whole route
	/// by default
    /// </summary>
    /// <param name="shallowLoad">decide if to load only config-like file or complete file</param>
    /// <returns>loaded route</returns>
	public Routez.route loadRoute(IConfiguration config, bool shallowLoad)
    {
	  // Returns null when the route serializer is missing, the bare route on a shallow load, and
	  // otherwise the route with context, poiObjects and trackPoints filled in; a missing
	  // route.xml throws from the StreamReader constructor instead of returning null.
	  Routez.route resultRoute=null;
      string myPoiUID = "";
      
	  // read ROUTE.XML
      //---------------

	  TextReader routeReader = new StreamReader(getXMLPathname(XMLRouteFileName), System.Text.Encoding.Default);

      if (routeSerializer != null && routeReader != null)
      {
    	resultRoute = (Routez.route)routeSerializer.Deserialize(routeReader);
        routeReader.Close();
      
        Console.WriteLine("Route: " + resultRoute.title);
        Console.WriteLine(resultRoute.shortDesc());

        // A shallow load stops after the route document itself, so context, poiObjects and
        // trackPoints are not filled in here.
        if (shallowLoad)
        {
          return resultRoute;
        }
          
        // read all vocabularies and process all
        //------------------------------------------------------
        resultRoute.context = loadVocabularies(vocabularySerializer);

      
        // read all pois and process
        //-----------------
        int numberOfPois = resultRoute.pois.Length;
        Console.WriteLine(numberOfPois + " pois on route");
      
        // The array is sized from the UID list and filled by index, so poiObjects[i] always
        // belongs to pois[i], with null where that POI failed.
        Poiz.poi[] poiObjects = new Poiz.poi[numberOfPois];
      
        if (m_coordinateConverter == null)
        {
          m_coordinateConverter = new CoordinateConverter(config);
        }

        for (int temp = 0; temp < numberOfPois; temp++)
        {
          Poiz.poi currentPoi = null;

          try
          {
            // A POI that loadPOI could not read comes back null; the location access below then
            // throws, and the catch turns that into a null slot.
            myPoiUID = resultRoute.pois[temp].Value;
            currentPoi = loadPOI(poiSerializer, myPoiUID);

            // convert to gk out of wgs
            Poiz.poiLocation loc = currentPoi.location[0];
            double d_x = Converter.convertWGS84PartToDouble(loc.x);
            double d_y = Converter.convertWGS84PartToDouble(loc.y);
            double d_alt = 0.0;
            // A missing or unparsable altitude falls back to 0.0 without discarding the POI,
            // unlike x and y, whose failure drops it.
            try
            {
              d_alt = Converter.convertWGS84PartToDouble(loc.alt);
            }
            catch (Exception)
            {
              d_alt = 0.0;
            }
            Position3D wgsPos = new Position3D(d_x, d_y, d_alt);
            Position3D calcPoint = new Position3D(wgsPos);
            
            // The converted coordinates are read back from calcPoint, the object passed to ToGK,
            // and both axes are multiplied by 100, e.g. x 3500000.25 becomes 350000025; altitude
            // is not scaled.
            m_coordinateConverter.ToGK(calcPoint);
            calcPoint.SetX(calcPoint.GetX() * 100);
            calcPoint.SetY(calcPoint.GetY() * 100);
            currentPoi.posGK = calcPoint;
            
            // Reached only when reading and conversion succeeded, after posGK has been set.
            currentPoi.initCachedLocation();
          }
          catch (Exception e)
          {
            Console.WriteLine("something wrong with poi " + myPoiUID + ": " + e);
            currentPoi = null;
          }
          
          poiObjects[temp] = currentPoi;
        }
      
        resultRoute.poiObjects = poiObjects;
  
        // read all tracks and process
        //----------------
        ArrayList compiledRoute = processTrack();
        // Assigned even when processTrack fails, so trackPoints can be null while the POIs are
        // loaded.
        resultRoute.trackPoints = compiledRoute;
      }
      else
      {
        Console.WriteLine("noop");
        return null;
      }

      return resultRoute;
    }
    
    private ArrayList processTrack()
    {
        // Collects one scaled point per readable track point across all tracks and segments, in
        // file order; a single bad point is printed and skipped, while a track that cannot be
        // loaded at all (loadTrack returns null, so gpx.trk throws) makes this return null instead
        // of a list.
        ArrayList mem = new ArrayList();
      
        try
        {
            Trackz.gpx gpx = this.loadTrack(trackSerializer, XMLBinTrackFileName);
            
            foreach (Trackz.gpxTrk trk in gpx.trk)
            {
                foreach (Trackz.gpxTrkTrksegTrkpt trkpt in trk.trkseg)
                {
                    try
                    {
						double tx = Converter.convertWGS84PartToDouble(trkpt.lat);
						double ty = Converter.convertWGS84PartToDouble(trkpt.lon);
						// Longitude becomes x and latitude y, and altitude is fixed at 0 for track
						// points.
						Position3D p = new Position3D(ty, tx, 0);
						Position3D calcPoint = new Position3D(p);
						// Same conversion and factor-100 scaling as for POIs, so track points and
						// posGK share one coordinate scale.
						m_coordinateConverter.ToGK(calcPoint);
						calcPoint.SetX(calcPoint.GetX() * 100);
						calcPoint.SetY(calcPoint.GetY() * 100);
						Console.WriteLine(calcPoint.GetX() + " : " + calcPoint.GetY());
						mem.Add(calcPoint);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Could not read trackpoint" + e);
                    }
                }
            }
        
            return mem;            
        }
        catch (Exception e)
        {
            Console.WriteLine("Could not convert track" + e);
            return null;
        }
      
    }
    
    private Contentz.Icontent loadPoiContent(String myContentUID)
    {
        // Resolves a content UID to <storage><uid>.xml and returns the first non-null loader
        // result, or null when no loader can read the file.
        Contentz.Icontent result = null;
        
        string myContentName=getXMLPathname(myContentUID);
      
        Console.WriteLine("name: " + myContentName);
      
        // Image and audio go first because they check the root element before deserializing; text
        // is the fallback with no such check, so a file of neither kind is always attempted as
        // text.
        result = loadPoiContentImage(myContentName);
      
        if (result == null)
        {
            result = loadPoiContentAudio(myContentName);
        }

        if (result == null)
        {
            result = loadPoiContentText(myContentName);
        }

        return result;
    }
    
    // just for reading stupid LocatioN XML serializer types
    private string getXMLRootMatching(System.Xml.XmlReader r, string m)
    {
        // Concatenates the name of the first node and, when that is an element or end element, the
        // name of the second, e.g. <audio><title> gives audiotitle; a leading XML declaration
        // yields an empty string.
        string result = "";
        
        if (r.Read())
        {
            if (r.NodeType == System.Xml.XmlNodeType.Element || r.NodeType == System.Xml.XmlNodeType.EndElement)
            {
                result += r.Name;
                if (r.Read())
                {
                    if (r.NodeType == System.Xml.XmlNodeType.Element || r.NodeType == System.Xml.XmlNodeType.EndElement)
                    {
                        result += r.Name;
                    }
                }
            }
        }
        
        return result;
    }
    
    private bool isXMLRootMatching(System.Xml.XmlReader r, string matchThis)
    {
        // Looks at most three nodes ahead: the root as first node, or after one leading node such
        // as the XML declaration, optionally followed by one whitespace node; e.g. a declaration,
        // a newline, then <audio> matches audio. A comment before the root gives false, and Name
        // includes any prefix, so a:audio does not match audio.
        if (r.Read())
        {
            if (r.NodeType == System.Xml.XmlNodeType.Element && r.Name.Equals(matchThis))
            {
                return true;
            }
            else
            {
                if (r.Read())
                {
                    if (r.NodeType == System.Xml.XmlNodeType.Whitespace)
                    {
                        if (r.Read() && r.NodeType == System.Xml.XmlNodeType.Element && r.Name.Equals(matchThis))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (r.NodeType == System.Xml.XmlNodeType.Element && r.Name.Equals(matchThis))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        
        return false;
    }
    
    private Contentz.Icontent loadPoiContentAudio(string fileName)
    {
        try
        {
          TextReader contentReader = new StreamReader(fileName, System.Text.Encoding.Default);
        
          System.Xml.XmlReader r = System.Xml.XmlReader.Create(contentReader);
          bool doesMatchAudio = isXMLRootMatching(r, "audio");
          contentReader.Close();
          
          if (doesMatchAudio)
          {
              // The probe consumed the stream, so the file is reopened from the start before
              // deserializing.
              contentReader = new StreamReader(fileName, System.Text.Encoding.Default);
              
              Audioz.audio cont = (Audioz.audio) audioSerializer.Deserialize(contentReader);
              contentReader.Close();
              
              Console.WriteLine("audio: " + cont.title + "\n" + cont.description);
              
              // The media path comes from the uid inside the document, not from the file name
              // passed in, e.g. uid 12 gives <storage>bin/12.mp3.
              cont.fileName = getBinPathname(cont.uid, ".mp3");
              Console.WriteLine(cont.fileName);
              
              return cont;
            }
        }
        catch (Exception)
        {
            return null;
        }
        
        return null;
    }
    
    private Contentz.Icontent loadPoiContentImage(string fileName)
    {
        try
        {
          TextReader contentReader = new StreamReader(fileName, System.Text.Encoding.Default);
        
          System.Xml.XmlReader r = System.Xml.XmlReader.Create(contentReader);
          bool doesMatchImage = isXMLRootMatching(r, "image");
          contentReader.Close();
          
          if (doesMatchImage)
          {
              contentReader = new StreamReader(fileName, System.Text.Encoding.Default);
              
              Imagez.image cont = (Imagez.image) imageSerializer.Deserialize(contentReader);
              contentReader.Close();
              
              Console.WriteLine("image: " + cont.title + "\n" + cont.description);
              
              // Same rule as audio with a .jpg extension; any exception, including a missing file,
              // yields null so loadPoiContent moves on to the next type.
              cont.fileName = getBinPathname(cont.uid, ".jpg");
              Console.WriteLine(cont.fileName);
              
              return cont;
            }
        }
        catch (Exception)
        {
            return null;
        }
        
        return null;
    }  

	private Contentz.Icontent loadPoiContentText(string fileName)
	{
		try
        {
            // No root probe here: a document whose root is not text makes Deserialize throw
            // InvalidOperationException, which becomes null.
            TextReader contentReader = new StreamReader(fileName, System.Text.Encoding.Default);
        
            Textz.text cont = (Textz.text) textSerializer.Deserialize(contentReader);
            contentReader.Close();

            Console.WriteLine("text: " + cont.title + "\n" + cont.description);
              
            return cont;

        }
        catch (Exception)
        {
            return null;
        }
	}
  
  
    public Vocsz.vocabulary loadVocabulary(XmlSerializer vocSerializer, string name)
    {
		try
		{
			// Vocabularies are plain XML files in the storage root, e.g. poi_categories resolves
			// to <storage>poi_categories.xml.
			string vocName = getXMLPathname(name);
    	
			Console.WriteLine("vocname: " + vocName);
			// Unlike the POI and content readers, no encoding is passed here, so StreamReader's
			// default of UTF-8 with byte-order-mark detection applies.
			TextReader vocReader = new StreamReader(vocName);
    	
			Vocsz.vocabulary catVoc = (Vocsz.vocabulary) vocSerializer.Deserialize(vocReader);
			vocReader.Close();
			// If term is null this line throws and the vocabulary is reported as unreadable,
			// returning null.
			Console.WriteLine(catVoc.term.Length);
			
			return catVoc;
		}
		catch (Exception e)
		{
			System.Console.WriteLine("Vocabulary could not be read: " + name);
			System.Console.WriteLine(e);
			return null;
		}
    }
    
    private Context loadVocabularies(XmlSerializer vocSerializer)
    {
		try
		{
			// If either vocabulary comes back null, its foreach below throws, so the whole Context
			// becomes null rather than half built.
			Vocsz.vocabulary poiVoc = this.loadVocabulary(vocSerializer, "poi_categories");
			Vocsz.vocabulary contextVoc = this.loadVocabulary(vocSerializer, "contexts");

			Context contextModel = new Context();
			// need two root context entries
			ContextEntry contextPOIRoot = new ContextEntry("POIs", "1");
			// Each term becomes a child entry under its root, built from the trimmed title and
			// uid.
			foreach (Vocsz.vocabularyTerm term in poiVoc.term)
			{
				contextPOIRoot.AddSubEntry(new ContextEntry(term.title.Trim(), "1", term.uid.Trim()));
			}

			ContextEntry contextContextRoot = new ContextEntry("Content", "1");
			foreach (Vocsz.vocabularyTerm term in contextVoc.term)
			{
				contextContextRoot.AddSubEntry(new ContextEntry(term.title.Trim(), "1", term.uid.Trim()));
			}

			// Roots are added in this order, POIs before Content.
			contextModel.AddContextEntry(contextPOIRoot);
			contextModel.AddContextEntry(contextContextRoot);

			return contextModel;
		 }
		catch (Exception)
		{
			return null;
		}

	  }
    
    /// <summary>
    /// The serializer parameter shadows the static trackSerializer field, and processTrack passes
    /// that field in; any failure is printed and gives null.
    /// </summary>
    public Trackz.gpx loadTrack(XmlSerializer trackSerializer, string myTrackUID)
    {
		try
		{
			// The UID passed in is a full file name such as gpstrack.trk, so an empty extension is
			// used and the file is looked up under bin.
			string trackName = getBinPathname(myTrackUID, "");
    	
			Console.WriteLine("trackname: " + trackName);
			TextReader trackReader = new StreamReader(trackName);
    	
			Trackz.gpx track = (Trackz.gpx) trackSerializer.Deserialize(trackReader);
			trackReader.Close();
			
			Console.WriteLine("track: " + track.trk.Length);
			
			return track;
		}
		catch (Exception e)
		{
			Console.WriteLine("Track could not be read: " + myTrackUID);
			Console.WriteLine(e);
			return null;
		}
      
    }
    
    /// <summary>
    /// Any failure while reading or parsing prints and returns null, which loadRoute turns into an
    /// empty slot; the path is built before the try, so only the reading is guarded.
    /// </summary>
    public Poiz.poi loadPOI(XmlSerializer poiSerializer, string myPoiUID)
    {
    	// read POI
        //----------------
        string poiName = getXMLPathname(myPoiUID);
		
		
		Console.WriteLine("name: " + poiName);
		try
		{
        
			TextReader poiReader = new StreamReader(poiName, System.Text.Encoding.Default);
        	
			Poiz.poi myPoi = (Poiz.poi) poiSerializer.Deserialize(poiReader);
			poiReader.Close();
        
			Console.WriteLine("POI: " + myPoi.title);
      
			Console.WriteLine(myPoi.gkX + " " + myPoi.gkY);      
			Contentz.Icontent[] ics = null;
			if (myPoi.content != null)
			{
				int numberOfContents = myPoi.content.Length;
				ics = new Contentz.Icontent[numberOfContents];
      
            
				Console.WriteLine(numberOfContents + " content items expected");

				for (int i = 0; i < numberOfContents; i++)
				{
					Console.WriteLine("content uid: " + myPoi.content[i].Value);
                
                
					Contentz.Icontent ic = this.loadPoiContent(myPoi.content[i].Value);
					// A content item that no loader can read leaves null at its index, keeping ics
					// parallel to content.
					ics[i] = ic;
				}
				// Content objects are attached only when the POI lists content; otherwise
				// setContentObjects is never called.
				myPoi.setContentObjects(ics);
			}
			return myPoi;
		}
		catch (Exception e)
		{
			Console.WriteLine("POI could not be read: " + myPoiUID);
			Console.WriteLine(e);
			return null;
		}
    }  
  }
} // namespace de.lorvetor.belvatra.XMLImportBelmevia
