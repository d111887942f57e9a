/*
 * Orders client releases by value; Unknown (0) means trying them all.
 */
namespace JALMENIA.SourceControl.TFS
{
	internal enum TfsVersion : int
	{
		Unknown = 0,
		Tfs2005 = 1,
		Tfs2008 = 2,
		Tfs2010 = 3,
		Tfs2012 = 4,
		Tfs2013 = 5,
		Tfs2015 = 6
	}
}
