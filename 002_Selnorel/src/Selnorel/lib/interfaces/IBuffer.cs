/*
 * Contract for a line-oriented text buffer that can be checked and closed.
 */
namespace Selnorel.lib.interfaces {
    public interface IBuffer {
        void close();

        bool isOpen();

        void writeLine(string line);

        string readLine();
    }
}
