namespace LansaLix.FileSystem
{
    /// <summary>
    /// An entry of the file table (FileTable.json): a URI, and where its file is read and written.
    /// </summary>
    public class FileDescription
    {
        public string URI { get; set; }
        public string RemotePath { get; set; }
        public bool LoadLocally { get; set; }
    }
}
