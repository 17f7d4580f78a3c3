/*
 * Subclasses append bytes read from a file to a shared list; getFileContent returns them as a new
 * array.
 */
using System.Collections.Generic;

namespace Selnorel.lib.file_reader
{
    abstract class FileReader
    {
        protected List<byte> _fileContent = new List<byte>();

        public abstract void read(string pFile);

        public byte[] getFileContent()
        {
            return _fileContent.ToArray();
        }
    }
}
