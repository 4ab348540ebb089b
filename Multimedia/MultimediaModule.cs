/*
 * Shows the content of one point of interest (POI) as a module driven by mediator events. A
 * context event stores the current context. A show-POI event sorts the POI's content objects into
 * text, image and audio lists, keeping only items the stored context switches on, and then
 * displays the first text item, or else the first image. The titles in these lists fill the view's
 * three drop-down lists. When the user picks an item, the view calls back into the update methods,
 * which look that item up by index in the same lists. Init must run before Start, because Start
 * uses the mediator, view and configuration that Init stores.
 */
namespace de.lorvetor.belvatra.modules.multimedia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using de.lorvetor.belvatra.events;
    using de.lorvetor.belvatra.helper;
    using de.lorvetor.belvatra.interfaces;
    using de.lorvetor.belvatra.XMLImportBelmevia.Content;
    using de.lorvetor.belvatra.XMLImportBelmevia.Content.Audio;
    using de.lorvetor.belvatra.XMLImportBelmevia.Content.Image;
    using de.lorvetor.belvatra.XMLImportBelmevia.Content.Text;
    using de.lorvetor.belvatra.XMLImportBelmevia.Poi;
using de.lorvetor.belvatra.XMLImportBelmevia;

    public class MultimediaModule :IModule, ILifeCycle
{
    IMediator m_mediator = null;
    MultimediaModuleView m_view = null;
    string m_moduleName = null;
    string m_dllName = null;
    /// <summary>
    /// Key under which Start registers both event listeners and under which Stop removes them all.
    /// </summary>
    int m_moduleId = -1;
    LifeCycleState m_state = LifeCycleState.Created;
    IConfiguration m_configuration = null;
    bool m_viewShowed = false;
    /// <summary>
    /// These three lists are rebuilt for each POI. Their order matches the rows of the view's
    /// drop-down lists, so a selected row index maps straight back to a content object.
    /// </summary>
    private List<Icontent> currentPoiTextualContentList;
    private List<image> currentPoiImageContentList;
    private List<audio> currentPoiAudioContentList;
    private poi currentPoi;
    private Icontent initialContent;
    /// <summary>
    /// Set by HandleContextEvent. While it is null, isIncludedByCurrentContext lets every content
    /// object through.
    /// </summary>
    private Context m_context;

    public MultimediaModule()
    {
    }

    /// <summary>
    /// Stores the collaborators, builds the view with the language read from the "general" section,
    /// and marks the module initiated. No listeners are registered until Start runs.
    /// </summary>
    public void Init(IMediator mediator, int id, string moduleName, string dllName, IConfiguration configuration)
    {
        m_mediator = mediator;
        m_moduleId = id;
        m_moduleName = moduleName;
        m_dllName = dllName;
        m_configuration = configuration;
        m_view = new MultimediaModuleView(this,m_configuration);
        m_view.SetLanguage(m_configuration.GetValueAsString("general", "language"));
        m_state = LifeCycleState.Initiated;
        m_configuration.ClearDocument();
    }

    public void Start()
    {
        if (m_state != LifeCycleState.Started)
        {
            // Both handlers use the same module id, which is what lets Stop remove them with a
            // single call.
            m_mediator.AddEventListener(typeof(ShowPoiEvent), new ModuleEventHandler(HandleShowPoiEvent), m_moduleId);
            m_mediator.AddEventListener(typeof(ContextEvent), new ModuleEventHandler(HandleContextEvent), m_moduleId);

            // The start page string must be an absolute URI, or the Uri constructor throws here
            // before the state becomes Started.
            m_view.ShowPage(new Uri(m_configuration.GetValueAsString("appearance", "startpage")));
            m_configuration.ClearDocument();
            
            
            m_state = LifeCycleState.Started;
        }
    }

    /// <summary>
    /// A failed cast resets the stored context to null instead of keeping the old one, which
    /// switches content filtering off.
    /// </summary>
    public void HandleContextEvent(Object sender, IEventObject eventObject)
    {
        try
        {
            ContextEvent ce = (ContextEvent)eventObject;
            Context c = ce.GetContext();
            m_context = c;
        }
        catch (Exception e)
        {
            m_context = null;
            Console.WriteLine("Wrong event sent? " + e);

        }

    }

    /// <summary>
    /// Changes only the state. The listeners stay registered, so POI and context events are still
    /// handled while paused.
    /// </summary>
    public void Pause()
    {
        if (m_state != LifeCycleState.Paused)
        {
            m_state = LifeCycleState.Paused;
        }
    }

    /// <summary>
    /// Because the state is no longer Started afterwards, a later Start registers the listeners
    /// again.
    /// </summary>
    public void Stop()
    {
        if (m_state != LifeCycleState.Stopped)
        {
            m_mediator.RemoveAllEventListeners(m_moduleId);
            m_state = LifeCycleState.Stopped;
        }
    }

    /// <summary>
    /// Any exception thrown while casting or processing the event is sent out as a message event
    /// instead of escaping to the mediator. This includes a POI whose content array is null.
    /// </summary>
    public void HandleShowPoiEvent(Object sender, IEventObject eventObject)
    {
        try
        {
            ShowPoiEvent showPoiEvent = (ShowPoiEvent)eventObject;
            currentPoi = showPoiEvent.GetPoi();
            // The lists are cleared before they are rebuilt, so if populating fails they cannot
            // still hold the previous POI's items.
            initContentListsForNewPoi();
            populateContentListsForPoi(currentPoi);

            // Text is preferred over images, and audio is never chosen first. Example: content
            // [audio, image] shows the image and uses its title as the POI name.
            initialContent = null;
            if (currentPoiTextualContentList != null && currentPoiTextualContentList.Count > 0)
            {
                initialContent = currentPoiTextualContentList[0];
            }
            else if (currentPoiImageContentList != null && currentPoiImageContentList.Count > 0)
            {
                initialContent = currentPoiImageContentList[0];
            }

            if (initialContent == null)
            {
                m_view.setPoiName("No Data");
                // With null, the browser shows the "No content available" page from createHTML,
                // and the three lists are refilled from whatever was collected, possibly nothing.
                showPoiContent(null);
             }
            else
            {

                m_view.setPoiName(initialContent.title);
                showPoiContent(initialContent);
            }
            ShowView();
            MessageEvent me = new MessageEvent("POI displayed: " + currentPoi);
            m_mediator.SendEvent(this, me);
        }
        catch (Exception e)
        {
            Console.WriteLine("Wrong event sent?");
            m_mediator.SendEvent(this, new MessageEvent(e.ToString()));
        }
    }




    /// <summary>
    /// Every display, including one picked from a list, also rebuilds all three drop-down lists
    /// from the current content lists. The view suppresses its selection handlers while it refills
    /// them.
    /// </summary>
    private void showPoiContent(Icontent currentContent)
    {
        //always show the first text content of the poi
          showContent(currentContent);

        String[] textContentTitles = makeList(currentPoiTextualContentList);
        m_view.populateTextListView(textContentTitles);

        String[] audioContentTitles = makeList(currentPoiAudioContentList);
        m_view.populateAudioListView(audioContentTitles);

        String[] imageContentTitles = makeList(currentPoiImageContentList);
        m_view.populateImageListView(imageContentTitles);

        MessageEvent me = new MessageEvent("Content displayed");
        m_mediator.SendEvent(this, me);
    }

    /// <summary>
    /// Content is routed by exact runtime type. Images go to the image controls, audio goes to the
    /// view's audio player along with generated HTML, and everything else, including null, is
    /// rendered as HTML.
    /// </summary>
    private void showContent(Icontent currentContent)
    {
        if (currentContent != null && currentContent.GetType().Equals(typeof(image)))
        {
            image imageContent = (image)currentContent;
            m_view.showImage(imageContent.title, imageContent.description, imageContent.fileName);
        }
        else //anything other than an image:
        {
            String s = createHTML(currentContent);

            if (currentContent != null && currentContent.GetType().Equals(typeof(audio)))
            {
                audio a = (audio)currentContent;
                m_view.showAudio(a, s);
            }
            else
            {
                m_view.ShowHTML(s);
            }


        }
    }

    /// <summary>
    /// based on the flags set to "1" by the curent context, it decides whether a certain poi content is to be added to the lists of content 
    /// or not.
    /// </summary>
    /// <param name="c"></param>
    /// <returns></returns>
    public bool isIncludedByCurrentContext(Icontent c)
    {
        if (c == null)
        {
            return false;
        }
        // A missing context, an empty entry list, or content without context fields all count as
        // included. Filtering therefore applies only when both sides carry data.
        if (m_context == null)
        {
            return true; //do not exclude (possibly available) content...
        }
        de.lorvetor.belvatra.helper.ContextEntry[] currentContextEntries = m_context.GetAllContextEntries();
        if (currentContextEntries == null || currentContextEntries.Length == 0)
        {
            return true; //do not exclude (possibly available) content...
        }
        IContextField[] availableContextFields = c.contextFields;
        if (availableContextFields == null || availableContextFields.Length == 0)
        {
            return true; //do not exclude (possibly available) content...
        }

        // Content passes as soon as any one of its fields names an entry uid whose value is
        // exactly "1". Example: with fields {A, B} and entries A="0", B="1", it passes through B.
        // With only A="0", it falls through to false.
        foreach (IContextField availableField in availableContextFields)
        {
            if (availableField.context != null)
            {
                foreach (ContextEntry cEntry in currentContextEntries)
                {
                    if (availableField.context.Equals(cEntry.GetUid()) && cEntry.GetValue().Equals("1"))
                    {
                        return true;//do not exclude
                    }
                }
            }
        }
        return false;
    }


    private void populateContentListsForPoi(poi currentPoi)
    {
        currentPoiTextualContentList = new List<Icontent>();
        currentPoiImageContentList = new List<image>();
        currentPoiAudioContentList = new List<audio>();

        // The content array is fetched again on every pass and is assumed to be non-null. A null
        // array throws, and HandleShowPoiEvent catches the exception.
        for (int i=0; i< currentPoi.getContentObjects().Length; i++)
        {
            Icontent ic = currentPoi.getContentObjects()[i];
            // Index 0 bypasses the context check, so a POI's first content object is kept even
            // when the context excludes it.
            if (i == 0 || isIncludedByCurrentContext(ic))//always add the first content entry
            {
                // The types are compared exactly, so an object of any other type, including a
                // subclass, lands in none of the lists.
                if (ic.GetType().Equals(typeof(de.lorvetor.belvatra.XMLImportBelmevia.Content.Text.text)))
                {
                    text t = (text)ic;
                    currentPoiTextualContentList.Add(t);
                }
                if (ic.GetType().Equals(typeof(de.lorvetor.belvatra.XMLImportBelmevia.Content.Image.image)))
                {
                    image im = (image)ic;
                    currentPoiImageContentList.Add(im);
                }
                if (ic.GetType().Equals(typeof(de.lorvetor.belvatra.XMLImportBelmevia.Content.Audio.audio)))
                {
                    audio a = (audio)ic;
                    currentPoiAudioContentList.Add(a);
                }

            }

        }
    }

    private void initContentListsForNewPoi()
    {

        currentPoiTextualContentList = null;
        currentPoiAudioContentList = null;
        currentPoiImageContentList = null;

    }




    /// <summary>
    /// Builds a page with a fixed stylesheet and the title in an h1 heading. The description is
    /// appended unchanged, so any markup it contains renders. Null content gives plain text instead
    /// of a page.
    /// </summary>
    public string createHTML(Icontent c)
    {
        if (c == null)
        {
            return "No content available";
        }

        string stylesheet = "<html><head><style>" + "body{font-family:Verdana,Lucida Sans,Georgia,Tahoma,arial;color:#000033;background:#f3f3f3;}" +
        "h1{font-size:larger;border:1px solid white;padding:3px;}"
        + "object{border:1px solid gray;margin-top:10%}" +
        "content{background:#ccddff;}"
        + "</style></head>";


        string html = stylesheet + "<body>" + "<h1>" + c.title + "</h1>";

        html = html + c.description;
        html = html + "</body></html>";

        return html;
    }


    public String createAudioEmbed(audio a)
    {
        if (a == null)
        {
            return null;
        }

        String fileName = a.fileName;

        if (fileName == null || !File.Exists(fileName))
        {
            return "Sorry, no audio yet available";
        }

        fileName = "file://" + fileName.Replace('\\', '/');


        String html = createAudioEmbed("6BF52A52-394A-11d3-B153-00C04F79FAA6", fileName);
        html += "<br>" + createAudioEmbed("22D6F312-B0F6-11D0-94AB-0080C74C7E95", fileName);
        return html;
    }

    /// <summary>
    /// Builds one OBJECT element for the given class id, sets both the FileName and url parameters
    /// to the path, and prints the path in parentheses after the element.
    /// </summary>
    private static String createAudioEmbed(String classID, String audioPath)
    {

        String r = "" + "<OBJECT ID=wmpocx "  +
        "WIDTH=100% HEIGHT=50 CLASSID=\"clsid:" + classID +
        "\" "+
        "STANDBY=\"Loading...\" "+
        "TYPE=\"application/x-oleobject\" "+
        "VIEWASTEXT> "+
        "<PARAM name=\"uimode\" value=\"mini\"> "+
        "<PARAM NAME=\"FileName\" VALUE=\"" + audioPath + "\"> "+
        "<PARAM NAME=\"url\" VALUE=\"" + audioPath + "\"> "+
        "</OBJECT><br> (" + audioPath + ")";
        return r;

    }



    /// <summary>
    /// Puts "&lt;br&gt;" after every entry, so {"a", "b"} gives "a&lt;br&gt;b&lt;br&gt;". Null
    /// gives an empty string.
    /// </summary>
    public string arrayToString(string[] strgs)
    {
        string s = "";
        if (strgs == null)
        {
            return s;
        }
        foreach (string str in strgs)
        {
            s = s + str + "<br>";
        }
        return s;
    }

    
    /// <summary>
    /// Null in gives null out, and the view's populate methods treat null as an empty list.
    /// Otherwise the titles are returned in list order.
    /// </summary>
    public string[] makeList(List<Icontent> l)
    {
        if (l == null)
        {
            return null;
        }
        ArrayList tmpStore = new ArrayList();

        foreach (Icontent t in l)
        {
            tmpStore.Add(t.title);
        }
        return (string[])tmpStore.ToArray(typeof(string));
    }

    public string[] makeList(List<image> l)
    {
        if (l == null)
        {
            return null;
        }
        ArrayList tmpStore = new ArrayList();

        foreach (image im in l)
        {
            tmpStore.Add(im.title);
        }
        return (string[])tmpStore.ToArray(typeof(string));
    }


    
    public string[] makeList(List<audio> l)
    {

        ArrayList tmpStore = new ArrayList();
        if (l == null)
        {
            return null;
        }
        foreach (audio a in l)
        {
            tmpStore.Add(a.title);
        }
        return (string[])tmpStore.ToArray(typeof(string));
    }

    /// <summary>
    /// A negative index, which is what SelectedIndex reports when nothing is selected, shows the
    /// "No content available" page. The same rule applies to the audio and image variants below.
    /// </summary>
    internal void updateTextContent(int ci)
    {
        if (0 <= ci && ci <= currentPoiTextualContentList.Count)
        {
            showPoiContent(currentPoiTextualContentList[ci]);
        }
        else
        {
            showPoiContent(null);
        }
    }

    internal void updateAudioContent(int ci)
    {
        if (0 <= ci && ci <= currentPoiAudioContentList.Count)
        {
            showPoiContent(currentPoiAudioContentList[ci]);
        }
        else
        {
            showPoiContent(null);
        }
    }

    internal void updateImageContent(int ci)
    {
        if (0 <= ci && ci <= currentPoiImageContentList.Count)
        {
            showPoiContent(currentPoiImageContentList[ci]);
        }
        else
        {
            showPoiContent(null);
        }
    }

    public LifeCycleState GetState()
    {
        return m_state;
    }

    /// <summary>
    /// Shows the form each time a POI is displayed, so a window hidden with the close button
    /// reappears.
    /// </summary>
    public void ShowView()
    {
        if (m_view != null)
        {
            m_view.Show();
            m_viewShowed = true;
        }
    }

    #region IModule Members

    public int GetId()
    {
        return m_moduleId;
    }

    public string GetName()
    {
        return m_moduleName;
    }

    public string GetDllName()
    {
        return m_dllName;
    }

    #endregion
}
}
