/*
 * Platform file operations: saving a stream to a path, reporting the local storage path, and
 * copying a file, which returns a path.
 */
using System.IO;

namespace Com.BribeRa.VideoChat.Services
{
  public interface IFileService
  {
    void SaveFile(string path, Stream stream);

    string GetLocalPath();

    string CopyFile(string path);
  }
}
