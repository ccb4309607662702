namespace ModalNavigation.Droid
{
    /// <summary>
    /// The state of a chunked download between its calls: the local file the chunks are appended
    /// to and the full length the server announced.
    /// </summary>
    public class FileXferParm
    {
        public string LocalFileName { get; set; }
        public int FileLength { get; set; }
    }
}
