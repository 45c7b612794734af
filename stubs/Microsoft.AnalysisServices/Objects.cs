// Stand-in for Analysis Management Objects (AMO): the objects of a database (data sources, data source views,
// dimensions, cubes) and their collections, real in-memory work on the base classes of Core.cs. Each class
// keeps only the members its callers use; Clone is deep and leaves Parent empty until the copy is added.
using System.Data;
using System.Data.OleDb;
using System.Xml.Serialization;

namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// Holds the objects of a database in memory: each owning object builds its child collections
    /// with itself as owner, so items added there get it as Parent. Lookups by ID, such as
    /// DataSourceView.DataSource and Dimension.DataSourceView, go through the parent Database and
    /// give null until the object has been added to one. Some collections override KeyOf so that
    /// their items are found by language or by the ID of the object they refer to.
    /// </summary>
    public enum HierarchyUniqueNameStyle
    {
        IncludeDimensionName,
        ExcludeDimensionName
    }

    public partial class DataSource : NamedComponent
    {
        /// <summary>
        /// A DataSource here can be created directly and carries only a connection string, unlike
        /// AMO, where DataSource is abstract and a relational source is a RelationalDataSource.
        /// </summary>
        public string ConnectionString { get; set; }
    }

    public partial class DataSourceCollection : ModelComponentCollection<DataSource>
    {
        internal DataSourceCollection(ModelComponent owner) : base(owner) { }
    }

    /// <summary>A data source view: its tables and columns are the Schema DataSet, with their extended properties.</summary>
    public partial class DataSourceView : NamedComponent
    {
        public DataSourceView()
        {
            Schema = new DataSet();
        }

        public DataSet Schema { get; set; }
        public string DataSourceID { get; set; }

        /// <summary>The data source of the same database named by DataSourceID.</summary>
        public DataSource DataSource
        {
            get { return Parent == null ? null : ((Database)Parent).DataSources.Find(DataSourceID); }
        }

        public DataSourceView Clone() { return CloneAs<DataSourceView>(); }
    }

    public partial class DataSourceViewCollection : ModelComponentCollection<DataSourceView>
    {
        internal DataSourceViewCollection(ModelComponent owner) : base(owner) { }
    }

    public partial class Translation : ModelComponent
    {
        public int Language { get; set; }
        public string Caption { get; set; }

        public Translation Clone() { return CloneAs<Translation>(); }
    }

    /// <summary>Translations are keyed by language.</summary>
    public partial class TranslationCollection : ModelComponentCollection<Translation>
    {
        internal TranslationCollection(ModelComponent owner) : base(owner) { }

        protected override string KeyOf(Translation item) { return item.Language.ToString(); }

        public bool Contains(int language) { return Contains(language.ToString()); }
    }

    public partial class Dimension : NamedComponent
    {
        readonly DimensionAttributeCollection attributes;
        readonly HierarchyCollection hierarchies;
        readonly TranslationCollection translations;

        public Dimension()
        {
            attributes = new DimensionAttributeCollection(this);
            hierarchies = new HierarchyCollection(this);
            translations = new TranslationCollection(this);
        }

        public string DataSourceViewID { get; set; }
        public DimensionAttributeCollection Attributes { get { return attributes; } }
        public HierarchyCollection Hierarchies { get { return hierarchies; } }
        public TranslationCollection Translations { get { return translations; } }

        /// <summary>The data source view of the same database named by DataSourceViewID.</summary>
        public DataSourceView DataSourceView
        {
            get { return Parent == null ? null : ((Database)Parent).DataSourceViews.Find(DataSourceViewID); }
        }

        public Dimension Clone() { return CloneAs<Dimension>(); }
    }

    public partial class DimensionCollection : ModelComponentCollection<Dimension>
    {
        internal DimensionCollection(ModelComponent owner) : base(owner) { }
    }

    /// <summary>Where a data item's value comes from.</summary>
    [XmlInclude(typeof(ColumnBinding))]
    public abstract partial class Binding
    {
    }

    public partial class ColumnBinding : Binding
    {
        public ColumnBinding() { }

        public ColumnBinding(string tableID, string columnID)
        {
            TableID = tableID;
            ColumnID = columnID;
        }

        public string TableID { get; set; }
        public string ColumnID { get; set; }

        public override string ToString() { return TableID + "." + ColumnID; }
    }

    /// <summary>A column of an attribute: its type, its size (0 when none is set) and its source.</summary>
    public partial class DataItem : ModelComponent
    {
        public OleDbType DataType { get; set; }
        public int DataSize { get; set; }
        public Binding Source { get; set; }

        public override string ToString() { return Source == null ? "" : Source.ToString(); }
    }

    public partial class DataItemCollection : ModelComponentCollection<DataItem>
    {
        internal DataItemCollection(ModelComponent owner) : base(owner) { }
    }

    public partial class DimensionAttribute : NamedComponent
    {
        readonly DataItemCollection keyColumns;
        readonly AttributeRelationshipCollection attributeRelationships;

        public DimensionAttribute()
        {
            keyColumns = new DataItemCollection(this);
            attributeRelationships = new AttributeRelationshipCollection(this);
            AttributeHierarchyVisible = true;
        }

        public DataItemCollection KeyColumns { get { return keyColumns; } }
        public DataItem NameColumn { get; set; }
        public DataItem ValueColumn { get; set; }
        public AttributeRelationshipCollection AttributeRelationships { get { return attributeRelationships; } }
        public bool AttributeHierarchyVisible { get; set; }

        public new Dimension Parent { get { return (Dimension)base.Parent; } }

        public DimensionAttribute Clone() { return CloneAs<DimensionAttribute>(); }
    }

    public partial class DimensionAttributeCollection : ModelComponentCollection<DimensionAttribute>
    {
        internal DimensionAttributeCollection(ModelComponent owner) : base(owner) { }
    }

    /// <summary>A relationship from an attribute to the attribute named by AttributeID.</summary>
    public partial class AttributeRelationship : ModelComponent
    {
        public string AttributeID { get; set; }
        public string Name { get; set; }

        public AttributeRelationship Clone() { return CloneAs<AttributeRelationship>(); }
    }

    public partial class AttributeRelationshipCollection : ModelComponentCollection<AttributeRelationship>
    {
        internal AttributeRelationshipCollection(ModelComponent owner) : base(owner) { }

        protected override string KeyOf(AttributeRelationship item) { return item.AttributeID; }
    }

    public partial class Hierarchy : NamedComponent
    {
        readonly LevelCollection levels;

        public Hierarchy()
        {
            levels = new LevelCollection(this);
        }

        public LevelCollection Levels { get { return levels; } }

        public Hierarchy Clone() { return CloneAs<Hierarchy>(); }
    }

    public partial class HierarchyCollection : ModelComponentCollection<Hierarchy>
    {
        internal HierarchyCollection(ModelComponent owner) : base(owner) { }
    }

    public partial class Level : NamedComponent
    {
    }

    public partial class LevelCollection : ModelComponentCollection<Level>
    {
        internal LevelCollection(ModelComponent owner) : base(owner) { }
    }

    public partial class Cube : NamedComponent
    {
        readonly CubeDimensionCollection dimensions;
        readonly MeasureGroupCollection measureGroups;
        readonly MdxScriptCollection mdxScripts;

        public Cube()
        {
            dimensions = new CubeDimensionCollection(this);
            measureGroups = new MeasureGroupCollection(this);
            mdxScripts = new MdxScriptCollection(this);
        }

        public CubeDimensionCollection Dimensions { get { return dimensions; } }
        public MeasureGroupCollection MeasureGroups { get { return measureGroups; } }
        public MdxScriptCollection MdxScripts { get { return mdxScripts; } }

        /// <summary>The cube's first MDX script, or null when it has none.</summary>
        public MdxScript DefaultMdxScript
        {
            get { return mdxScripts.Count == 0 ? null : mdxScripts[0]; }
        }

        public Cube Clone() { return CloneAs<Cube>(); }
    }

    public partial class CubeCollection : ModelComponentCollection<Cube>
    {
        internal CubeCollection(ModelComponent owner) : base(owner) { }
    }

    /// <summary>A database dimension as used in a cube.</summary>
    public partial class CubeDimension : NamedComponent
    {
        readonly CubeAttributeCollection attributes;
        readonly CubeHierarchyCollection hierarchies;
        readonly TranslationCollection translations;

        public CubeDimension()
        {
            attributes = new CubeAttributeCollection(this);
            hierarchies = new CubeHierarchyCollection(this);
            translations = new TranslationCollection(this);
            Visible = true;
        }

        public bool Visible { get; set; }
        public HierarchyUniqueNameStyle HierarchyUniqueNameStyle { get; set; }
        public CubeAttributeCollection Attributes { get { return attributes; } }
        public CubeHierarchyCollection Hierarchies { get { return hierarchies; } }
        public TranslationCollection Translations { get { return translations; } }

        public CubeDimension Clone() { return CloneAs<CubeDimension>(); }
    }

    public partial class CubeDimensionCollection : ModelComponentCollection<CubeDimension>
    {
        internal CubeDimensionCollection(ModelComponent owner) : base(owner) { }
    }

    public partial class CubeAttribute : ModelComponent
    {
        public string AttributeID { get; set; }

        public CubeAttribute Clone() { return CloneAs<CubeAttribute>(); }
    }

    /// <summary>Cube attributes are keyed by the ID of their dimension attribute.</summary>
    public partial class CubeAttributeCollection : ModelComponentCollection<CubeAttribute>
    {
        internal CubeAttributeCollection(ModelComponent owner) : base(owner) { }

        protected override string KeyOf(CubeAttribute item) { return item.AttributeID; }
    }

    public partial class CubeHierarchy : ModelComponent
    {
        public string HierarchyID { get; set; }

        public CubeHierarchy Clone() { return CloneAs<CubeHierarchy>(); }
    }

    /// <summary>Cube hierarchies are keyed by the ID of their dimension hierarchy.</summary>
    public partial class CubeHierarchyCollection : ModelComponentCollection<CubeHierarchy>
    {
        internal CubeHierarchyCollection(ModelComponent owner) : base(owner) { }

        protected override string KeyOf(CubeHierarchy item) { return item.HierarchyID; }
    }

    public partial class MeasureGroup : NamedComponent
    {
        readonly MeasureCollection measures;
        readonly MeasureGroupDimensionCollection dimensions;

        public MeasureGroup()
        {
            measures = new MeasureCollection(this);
            dimensions = new MeasureGroupDimensionCollection(this);
        }

        public MeasureCollection Measures { get { return measures; } }
        public MeasureGroupDimensionCollection Dimensions { get { return dimensions; } }

        public MeasureGroup Clone() { return CloneAs<MeasureGroup>(); }
    }

    public partial class MeasureGroupCollection : ModelComponentCollection<MeasureGroup>
    {
        internal MeasureGroupCollection(ModelComponent owner) : base(owner) { }
    }

    public partial class Measure : NamedComponent
    {
        public Measure()
        {
            Visible = true;
        }

        public bool Visible { get; set; }

        public Measure Clone() { return CloneAs<Measure>(); }
    }

    public partial class MeasureCollection : ModelComponentCollection<Measure>
    {
        internal MeasureCollection(ModelComponent owner) : base(owner) { }
    }

    public partial class MeasureGroupDimension : ModelComponent
    {
        public string CubeDimensionID { get; set; }

        public MeasureGroupDimension Clone() { return CloneAs<MeasureGroupDimension>(); }
    }

    /// <summary>Measure group dimensions are keyed by the ID of their cube dimension.</summary>
    public partial class MeasureGroupDimensionCollection : ModelComponentCollection<MeasureGroupDimension>
    {
        internal MeasureGroupDimensionCollection(ModelComponent owner) : base(owner) { }

        protected override string KeyOf(MeasureGroupDimension item) { return item.CubeDimensionID; }
    }

    public partial class MdxScript : NamedComponent
    {
        readonly CommandCollection commands;

        public MdxScript()
        {
            commands = new CommandCollection(this);
        }

        public CommandCollection Commands { get { return commands; } }

        public MdxScript Clone() { return CloneAs<MdxScript>(); }
    }

    public partial class MdxScriptCollection : ModelComponentCollection<MdxScript>
    {
        internal MdxScriptCollection(ModelComponent owner) : base(owner) { }
    }

    /// <summary>One command (MDX text) of an MDX script.</summary>
    public partial class Command : ModelComponent
    {
        public string Text { get; set; }
    }

    public partial class CommandCollection : ModelComponentCollection<Command>
    {
        internal CommandCollection(ModelComponent owner) : base(owner) { }
    }
}
