/*
 * Saves bytes under a file name and returns a string, loads data by name as a string, and opens a
 * document.
 */
namespace SelleLio.DependencyServices
{
    public interface IDocumentHelper
    {
        string SaveData(string fileName, byte[] content);
        string LoadData(string fileName);
        void OpenDocument(string fileName);
    }
}
