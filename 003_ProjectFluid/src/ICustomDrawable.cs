/*
 * Lets an object draw itself for elapsed seconds and a stage number.
 */
namespace ProjectFluid
{
    public interface ICustomDrawable
    {
        void Draw(float elapsedSeconds, int stage);
    }
}
