/*
 * Serves pictures at the end of each request that passes through the module. It reads the
 * location, width and height settings, then sends one of two files: the file the request path maps
 * to, or the file named by the unnamed query-string value. A width of zero sends the file's bytes
 * unchanged. Any other width letterboxes the picture onto a white canvas of the configured size
 * and sends it as JPEG. If a query-named picture fails, it lists the configured folder, or a
 * subfolder of it, as links. The separate handler only writes a fixed greeting page.
 */
using System;
using System.IO;
using System.Configuration;
using System.Collections.Specialized;
using System.Security.Permissions;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web;

/// <summary>
/// All work happens in the EndRequest handler, after any page output, which the success paths clear
/// before writing the picture.
/// </summary>
[AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Medium)]
public class GetPictureModule : IHttpModule
{
    public GetPictureModule()
    {
    }

    public String ModuleName
    {
        get { return "GetPictureModule"; }
    }

    // In the Init function, register for HttpApplication 

    // events by adding your handlers.

    public void Init(HttpApplication application)
    {
        application.BeginRequest +=
            (new EventHandler(this.Application_BeginRequest));
        application.EndRequest +=
            (new EventHandler(this.Application_EndRequest));
    }

    /// <summary>
    /// Writes a bare HTML page that links each subdirectory and file of folder; an empty folder
    /// writes nothing at all. Enumeration errors, such as a missing folder, are written inside the
    /// body so the closing tags still follow.
    /// </summary>
    private void ShowFiles(HttpContext context, string folder)
    {
        if (folder.Length == 0)
            return;

        context.Response.Write("<HTML>");
        context.Response.Write("<BODY>");
		try
		{
	        string[] directories = System.IO.Directory.GetDirectories(folder, "*.*");
	        foreach (string name in directories)
	            context.Response.Write("directory: <A href=\"http://"+name+"\">"+name+"</a><br>");
	        string[] files = System.IO.Directory.GetFiles(folder, "*.*");
	        foreach (string file in files)
	            context.Response.Write("file: <A href=\"" + file + "\">" + file + "</a><br>");
		}
		catch (Exception ex)
		{
            context.Response.Write("ex3: "+ ex.Message+"<br>");
		}
        context.Response.Write("</BODY>");
        context.Response.Write("</HTML>");
    }




    /// <summary>
    /// Scales the whole source by the smaller of the two ratios and centres it on a Width by Height
    /// canvas. Example: a 400x200 source into 200x200 gives ratios 0.5 (width) and 1.0 (height), so
    /// nPercent is 0.5. The drawn area is 200x100 at destY (200-100)/2 = 50. Smaller sources are
    /// scaled up the same way.
    /// </summary>
    private static Image FixedSize(Image imgPhoto, int Width, int Height)
    {
        int sourceWidth = imgPhoto.Width;
        int sourceHeight = imgPhoto.Height;
        int sourceX = 0;
        int sourceY = 0;
        int destX = 0;
        int destY = 0;

        float nPercent = 0;
        float nPercentW = 0;
        float nPercentH = 0;

        nPercentW = ((float)Width / (float)sourceWidth);
        nPercentH = ((float)Height / (float)sourceHeight);
        if (nPercentH < nPercentW)
        {
            nPercent = nPercentH;
            destX = System.Convert.ToInt16((Width - (sourceWidth * nPercent)) / 2);
        }
        else
        {
            nPercent = nPercentW;
            destY = System.Convert.ToInt16((Height - (sourceHeight * nPercent)) / 2);
        }

        int destWidth = (int)(sourceWidth * nPercent);
        int destHeight = (int)(sourceHeight * nPercent);

        // The canvas has no alpha channel, and it copies the source DPI so the output reports the
        // same resolution.
        Bitmap bmPhoto = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
        bmPhoto.SetResolution(imgPhoto.HorizontalResolution, imgPhoto.VerticalResolution);

        Graphics grPhoto = Graphics.FromImage(bmPhoto);
        // Paints the letterbox bands left around the scaled picture white.
        grPhoto.Clear(Color.White);
        grPhoto.InterpolationMode = InterpolationMode.HighQualityBicubic;

        grPhoto.DrawImage(imgPhoto,
            new Rectangle(destX, destY, destWidth, destHeight),
            new Rectangle(sourceX, sourceY, sourceWidth, sourceHeight),
            GraphicsUnit.Pixel);

        grPhoto.Dispose();
        return bmPhoto;
    }


    /// <summary>
    /// Resolves both paths to absolute form and tests whether the candidate starts with root plus
    /// exactly one trailing separator, ignoring case. The separator stops C:\pics from matching
    /// C:\pics2, and the root folder itself does not count as inside. An empty root is never
    /// treated as containing anything.
    /// </summary>
    private static bool IsWithin(string root, string path)
    {
        if (root.Length == 0)
            return false;
        string full = Path.GetFullPath(path);
        string baseDir = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return full.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// A w of zero ignores h and streams the file as-is. Otherwise it decodes the file, fits it to
    /// w by h and sends it as re-encoded JPEG bytes. Both cases label the output image/jpeg
    /// whatever the source format. Errors such as a missing or non-image file propagate to the
    /// caller.
    /// </summary>
    private static void SendPicture(HttpResponse Response, string file, int w, int h)
    {
        if (w == 0)
        {
            Response.ContentType = "image/jpeg";
            Response.Clear();
            Response.BufferOutput = true;
            Response.TransmitFile(file);
            return;
        }
        using (System.Drawing.Image image = System.Drawing.Image.FromFile(file))
        using (Image objImage = FixedSize(image, w, h))
        {
        MemoryStream objMemoryStream = new MemoryStream();
        objImage.Save(objMemoryStream, ImageFormat.Jpeg);
        objMemoryStream.Position = 0;

        Response.ContentType = "image/jpeg";
        Response.Clear();
        Response.BufferOutput = true;
        Response.BinaryWrite(objMemoryStream.ToArray());
        }
    }


    private void Application_BeginRequest(Object source,
                            EventArgs e)
    {
        // Not implemented
    }

    /// <summary>
    /// Defaults to a 200x200 box unless the app settings override it; setting values must parse as
    /// integers.
    /// </summary>
    private void Application_EndRequest(Object source,
                                        EventArgs e)
    {
        HttpApplication app = (HttpApplication)source;
        HttpContext context = app.Context;
        HttpRequest Request = context.Request;
        HttpResponse Response = context.Response;
        HttpServerUtility Server = context.Server;

        string location = "";
        int w = 200;
        int h = 200;

        System.Configuration.Configuration webConfig =
                        System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(Request.ApplicationPath);
        if (webConfig.AppSettings.Settings.Count > 0)
        {
            System.Configuration.KeyValueConfigurationElement locationSetting = webConfig.AppSettings.Settings["location"];
            if (locationSetting != null)
                location = locationSetting.Value;
            System.Configuration.KeyValueConfigurationElement width = webConfig.AppSettings.Settings["width"];
            if (width != null)
                w = Convert.ToInt32(width.Value);
            System.Configuration.KeyValueConfigurationElement height = webConfig.AppSettings.Settings["height"];
            if (height != null)
                h = Convert.ToInt32(height.Value);

        }

        NameValueCollection coll = Request.QueryString;
        String name = null;
        // Get names of all keys into a string array.
        String[] keys = coll.AllKeys;
        // With no query string, any path other than default.aspx (in any casing) is served as a
        // picture from its physical path.
        if (keys.Length == 0 && context.Request.FilePath.ToUpper() != "/DEFAULT.ASPX")
        {
            name = context.Request.PhysicalPath;
            // Example: C:\site\a.jpglarge finds .JPGLARGE at the dot, keeps four characters (.jpg)
            // and removes the next five, giving C:\site\a.jpg, which is sent at full size.
            if (context.Request.FilePath.ToUpper().Contains(".JPGLARGE"))
            {
                w = 0;
                h = 0; // no resize
                name = name.Remove(name.ToUpper().LastIndexOf(".JPGLARGE") + 4, 5); // keeps the path's case
            }
            try
            {
                // Drops whatever the requested page already wrote, so only the picture or the
                // error text reaches the client.
                Response.Clear();
                SendPicture(context.Response, name, w, h);
            }
            catch (Exception ex)
            {
                Response.Write("exPhysicalPath: " + ex.Message + "<br>File: \"" + name + "\"<br>Source: \"" + ex.Source + "\"<br>StrackTrace: \"" + ex.StackTrace + "\"");
                Response.Write("<h1><font color=red>getpicture</font></h1><hr>");
            }
            return;
        }

        try
        {
            // A bare value like ?c:\pics\a.jpg has a null key, so it becomes the file name, while
            // width and height override the size. Only the first value of a repeated key counts,
            // and any other key stops with a usage message.
            foreach (String s in keys)
            {
                String[] values = coll.GetValues(s);
                if (s == null)
                    name = values[0];
                else
                    if (s == "width")
                        w = Convert.ToInt32(values[0]);
                    else
                        if (s == "height")
                            h = Convert.ToInt32(values[0]);
                        else
                        {
                            Response.Write("Wrong parameters: ?[file-path]&width=[width]&height=[height]");
                            return;
                        }
            }

            // When only width or height was given, nothing is sent except the heading from the
            // finally block.
            if (name != null)
            {
                try
                {
                    SendPicture(context.Response, name, w, h);
                }
                catch (Exception ex)
                {
                    Response.Write("ex2: " + HttpUtility.HtmlEncode(ex.Message) + "<br>(" + HttpUtility.HtmlEncode(name) + ")<br>");
                    string newLocation;
                    // Concatenates name directly onto location, so a location of c:\pics\ with
                    // name cats lists c:\pics\cats when that folder lies under location. Otherwise
                    // it falls back to location itself.
                    if (IsWithin(location, location + name) && Directory.Exists(location + name))
                        newLocation = location + name;
                    else
                        newLocation = location;
                    // Removes any image/jpeg type SendPicture set before failing, so the listing
                    // is not labelled as an image.
                    Response.ContentType = "";
                    ShowFiles(context, newLocation);

                }
            }
        }
        catch (Exception ex)
        {
            context.Response.Write("ex1: " + ex.Message + "<br>");
        }
        finally
        {
            // Runs on every outcome of the query-string branch, including the return after the
            // usage message.
            context.Response.Write("<h1><font color=red>getpicture</font></h1><hr>");
        }
    }

    public void Dispose()
    {
        // Nothing to dispose; 
    }
}


[AspNetHostingPermission(SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Medium)]
public class GetPictureHandler : System.Web.IHttpHandler
{
    public GetPictureHandler()
    {

    }

    /// <summary>
    /// Ignores the request entirely and always writes the same page; IsReusable is false, so each
    /// request gets a new instance.
    /// </summary>
    public void ProcessRequest(System.Web.HttpContext context)
    {
        HttpRequest request = context.Request;
        HttpResponse response = context.Response;
        response.Write("<html>");
        response.Write("<body>");
        response.Write("<h1>Hello from a synchronous custom HTTP handler.</h1>");
        response.Write("</body>");
        response.Write("</html>");
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
