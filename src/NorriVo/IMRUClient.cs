/*
 * Contract for a class that can open a file given its name.
 */
namespace NorriVo
{
    public interface IMRUClient
    {
        void OpenMRUFile(string fileName);
    }
}
