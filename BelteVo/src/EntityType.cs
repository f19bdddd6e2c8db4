/*
 * Lists three entity kinds with explicit values 0, 1 and 2.
 */
namespace BelteVo
{
    public enum EntityType
    {
        EOkato = 0,
        EObject = 1,
        EPollution = 2,
    }
}
