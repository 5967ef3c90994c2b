// Stand-in for System.Data.SqlServerCe (SQL Server Compact), written from the project's calls.
// The ADO.NET factory and Entity Framework provider of "System.Data.SqlServerCe.4.0": enough for the EF
// model of the local store to load (the store types of provider manifest "4.0"); the engine is not on
// this machine, so no command is built, no database file is created and a connection never opens.
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory, IServiceProvider
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection() => new SqlCeConnection(null);
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new DbConnectionStringBuilder();
        public object GetService(Type serviceType) => serviceType == typeof(DbProviderServices) ? SqlCeProviderServices.Instance : null;
    }

    sealed class SqlCeProviderServices : DbProviderServices
    {
        internal static readonly SqlCeProviderServices Instance = new SqlCeProviderServices();

        protected override string GetDbProviderManifestToken(DbConnection connection) => "4.0";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) =>
            manifestToken == "4.0" ? new SqlCeProviderManifest() : throw new ProviderIncompatibleException("SQL Server Compact provider manifest token must be 4.0.");

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) => throw SqlCeException.NotInstalled();

        // A SQL Server Compact database is its file.
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection) => File.Exists(connection.DataSource);

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection) => throw SqlCeException.NotInstalled();
    }

    sealed class SqlCeProviderManifest : DbXmlEnabledProviderManifest
    {
        const string Types = @"<ProviderManifest Namespace='SqlServerCe' xmlns='http://schemas.microsoft.com/ado/2006/04/edm/providermanifest'><Types>
<Type Name='uniqueidentifier' PrimitiveTypeKind='Guid'/><Type Name='int' PrimitiveTypeKind='Int32'/><Type Name='bigint' PrimitiveTypeKind='Int64'/>
<Type Name='bit' PrimitiveTypeKind='Boolean'/><Type Name='float' PrimitiveTypeKind='Double'/>
<Type Name='datetime' PrimitiveTypeKind='DateTime'><FacetDescriptions><Precision DefaultValue='3' Constant='true'/></FacetDescriptions></Type>
<Type Name='nvarchar' PrimitiveTypeKind='String'><FacetDescriptions><MaxLength Minimum='1' Maximum='4000' DefaultValue='4000' Constant='false'/><Unicode DefaultValue='true' Constant='true'/><FixedLength DefaultValue='false' Constant='true'/></FacetDescriptions></Type>
<Type Name='ntext' PrimitiveTypeKind='String'><FacetDescriptions><MaxLength DefaultValue='1073741823' Constant='true'/><Unicode DefaultValue='true' Constant='true'/><FixedLength DefaultValue='false' Constant='true'/></FacetDescriptions></Type>
<Type Name='image' PrimitiveTypeKind='Binary'><FacetDescriptions><MaxLength DefaultValue='1073741823' Constant='true'/><FixedLength DefaultValue='false' Constant='true'/></FacetDescriptions></Type>
</Types></ProviderManifest>";

        public SqlCeProviderManifest() : base(XmlReader.Create(new StringReader(Types))) { }

        public override TypeUsage GetEdmType(TypeUsage storeType) =>
            TypeUsage.CreateDefaultTypeUsage(PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind));

        // The first store type of the kind: nvarchar for strings.
        public override TypeUsage GetStoreType(TypeUsage edmType) =>
            TypeUsage.CreateDefaultTypeUsage(GetStoreTypes().First(t => t.PrimitiveTypeKind == ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind));

        protected override XmlReader GetDbInformation(string informationType) => throw new ProviderIncompatibleException("SQL Server Compact schema information is not available without the engine.");
    }
}
