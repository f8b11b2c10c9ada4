// Stand-in for the Belbeto platform's Belbeto.Configuration.BaseConfig: an admin-edited settings object, kept whole in
// the portal database (table PortalConfig, one row per config Id) and built back from it.
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.Configuration
{
    [Serializable]
    public abstract class BaseConfig
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public virtual void Save()
        {
            var serializer = new DataContractSerializer(GetType());
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text))
                serializer.WriteObject(writer, this);
            Database db = Store;
            db.ExecuteNonQuery(CommandType.Text, "DELETE FROM PortalConfig WHERE ConfigId = " + TSqlCommand.Literal(Id.ToString()));
            db.ExecuteNonQuery(CommandType.Text, "INSERT INTO PortalConfig (ConfigId, ConfigName, ConfigData) VALUES ("
                + TSqlCommand.Literal(Id.ToString()) + ", " + TSqlCommand.Literal(Name) + ", " + TSqlCommand.Literal(text.ToString()) + ")");
        }

        public virtual void Delete()
        {
            Store.ExecuteNonQuery(CommandType.Text, "DELETE FROM PortalConfig WHERE ConfigId = " + TSqlCommand.Literal(Id.ToString()));
        }

        /// <summary>Drops what the platform caches of this config; the stored data stays.</summary>
        public virtual void Reset()
        {
        }

        /// <summary>The stored config of that Id, or null when none is stored.</summary>
        protected static T BuildInstance<T>(Guid id) where T : BaseConfig
        {
            object data = Store.ExecuteScalar(CommandType.Text, "SELECT ConfigData FROM PortalConfig WHERE ConfigId = " + TSqlCommand.Literal(id.ToString()));
            if (data == null || data is DBNull)
                return null;
            using (XmlReader reader = XmlReader.Create(new StringReader((string)data)))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
        }

        private static Database Store
        {
            get { return DatabaseFactory.CreateDatabase("PortalDataBase"); }
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SourceAttribute : Attribute
    {
        public string SourceUrl { get; set; }
        public string ResultAttr { get; set; }
    }
}
