using System.IO;

namespace Selnorel.lib.file_reader
{
    class FileReader_Bin : FileReader
    {
        private const int END_OF_STREAM_FLAG = -1;

        /// <summary>
        /// A missing file leaves the content unchanged; bytes are appended to anything read before.
        /// </summary>
        public override void read(string pFile)
        {
            if (File.Exists(pFile))
            {
                // Open the binary file
                FileStream fileStream = new FileStream(pFile, FileMode.Open);
                // ReadByte returns -1 at end of stream, which ends the loop.
                int data = fileStream.ReadByte();

                // Read every byte and add to a list as long as EOF is not reached
                while (!(data == END_OF_STREAM_FLAG))
                {
                    _fileContent.Add((byte)data);
                    data = fileStream.ReadByte();
                }

                fileStream.Close();

            }
            else
            {
                // nothing
            }
        }
    }
}
