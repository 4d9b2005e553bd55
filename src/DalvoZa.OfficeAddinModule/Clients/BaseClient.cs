/*
 * Default client: subclasses set Name in their constructors, and ActiveDocument returns null
 * unless overridden.
 */
namespace DalvoZa.OfficeAddinModule.Clients
{
    internal abstract class BaseClient : IAddInClient
    {
        public string Name
        {
            get;
            protected set;
        }

        public virtual void Dispose()
        { }

        public virtual string ActiveDocument
        {
            get { return null; }
        }
    }
}
