/*
 * Declares callback signatures keyed by a string. The ref variants let a handler hand a stream or
 * file path back to the caller.
 */
using System.IO;

namespace GalveVel.Web.WebServer
{
	public delegate	void applicationOrder_event(string s);

    public delegate void orderToAplication_event(string s);

    public delegate void streamGet_event(string s,ref Stream stream);

    public delegate void fileGet_event(string s, ref string filePath);

    public delegate void getFile_event(string s, ref string filePath);

    public delegate void getStream_event(string s, ref Stream Stream);
}
