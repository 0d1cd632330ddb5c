/*
 * Callbacks for when a model is loaded and when it is unloaded.
 */
namespace JetOut
{
    public interface IModelUser
    {
        void OnModelLoaded();
        void OnModelUnloaded();
    }
}
