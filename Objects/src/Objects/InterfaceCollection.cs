/*
 * Typed element collections for Interface and InterfaceMF objects, with nothing added here.
 */
namespace Objects
{
    public class InterfacesCollection : ElementCollection<Interface>
    {
    }
    public class InterfacesCollectionMF : ElementCollection<InterfaceMF>
    {
    }
}
