/*
 * Builds a browsable tree of nodes and items from a flat list of OCCI item descriptions whose
 * names are paths split by OcciProvider.OcciNodeNameSperator. When the first property set holds
 * both Offset and Size, the constructor pairs descriptions with property sets by position, copies
 * Size into the max_len of string items, orders descriptions by Offset, and sets Alignment to the
 * smallest Size. GetItems joins the entry node, set by the constructor or MoveTo, with a base path
 * and passes the result to BuildNode. BuildNode collects the items directly under that path and,
 * when deep, recurses once into each sub-node.
 */
namespace MiveTra.Base.Communication.Items.Provider
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using MiveTra.Base.Communication.Items.Browse;

  using dotNETOcci;

  /// <summary>
  /// The OccItemBrowser is used to browse OCCI items.
  /// </summary>
  internal class OcciItemBrowser : IItemBrowser
  {
    private const string _OffsetPropertyId = "Offset";
    private const string _SizePropertyId = "Size";
    /// <summary>
    /// Browse order: sorted by Offset when the sizing properties exist, otherwise kept as given.
    /// </summary>
    private IEnumerable<OCCI_ITEM_DESC> _ItemDescriptions;
    private string _EntryNode;

    private readonly bool _IsLittleEndian;
    /// <summary>
    /// Stays 1 unless sorting ran; then it is the smallest Size among all property sets.
    /// </summary>
    private int _Alignment = 1;

    /// <summary>
    /// Initializes a new instance of the OcciItemBrowser class.
    /// </summary>
    /// <param name="itemDescriptions">
    /// List of OCCI item descriptions
    /// </param>
    /// <param name="properties">
    /// OCCI properties of item
    /// </param>
    /// <param name="entryNode">
    /// Entry point in the directory tree
    /// </param>
    /// <param name="isLittleEndian">
    /// Indicates if we are working whit little endian
    /// </param>
    internal OcciItemBrowser(IEnumerable<OCCI_ITEM_DESC> itemDescriptions, IEnumerable<OCCI_ITEM_PROPERTY_SET> properties, string entryNode, bool isLittleEndian)
    {
      if (itemDescriptions == null)
      {
        throw new ArgumentNullException("itemDescriptions");
      }
      // Without properties the given order is kept and Alignment stays 1.
      if (properties == null)
      {
        this._ItemDescriptions = itemDescriptions;
      }
      else
      {
        this.SortDescriptions(itemDescriptions, properties);
      }
      this._EntryNode = entryNode ?? string.Empty;
      this._IsLittleEndian = isLittleEndian;
    }

    /// <summary>
    /// Sorts the descriptions items depending of offset.
    /// </summary>
    /// <param name="itemDescriptions">The item descriptions.</param>
    /// <param name="properties">The properties.</param>
    private void SortDescriptions(IEnumerable<OCCI_ITEM_DESC> itemDescriptions, IEnumerable<OCCI_ITEM_PROPERTY_SET> properties)
    {
      OCCI_ITEM_PROPERTY_SET offsetProp = properties.FirstOrDefault();
      // Only the first set is checked, so every later set must also hold Offset, because the sort
      // below calls First on each of them.
      if (offsetProp == null || offsetProp.properties == null || !offsetProp.properties.Any(p => p.name.Equals(OcciItemBrowser._OffsetPropertyId, StringComparison.OrdinalIgnoreCase)) || offsetProp.properties.Any(p => p.name.Equals(OcciItemBrowser._SizePropertyId, StringComparison.OrdinalIgnoreCase)) == false)
      {
        this._ItemDescriptions = itemDescriptions;
        return;
      }
      // Zip pairs by position and stops at the shorter sequence, so descriptions without a
      // matching property set drop out of the result.
      IEnumerable<Tuple<OCCI_ITEM_DESC, OCCI_ITEM_PROPERTY_SET>> mergedDescriptionsAndProperties = itemDescriptions.Zip(properties, (desc, prop) => new Tuple<OCCI_ITEM_DESC, OCCI_ITEM_PROPERTY_SET>(desc, prop));
      // Zip is lazy, but the description objects are shared, so the max_len updates made here are
      // still present when the sort re-enumerates.
      OcciItemBrowser.CalcMaxLengthForStrings(mergedDescriptionsAndProperties);
      // OrderBy is stable, so descriptions with equal offsets keep their Zip order; ToArray fixes
      // the result.
      this._ItemDescriptions = mergedDescriptionsAndProperties.OrderBy(i => i.Item2.properties.First(p => p.name.Equals(OcciItemBrowser._OffsetPropertyId, StringComparison.OrdinalIgnoreCase)).value.value).Select(i => i.Item1).ToArray();

      // Takes Size from every property set, including any beyond the zipped ones; the check above
      // guarantees at least one, so Min has input.
      IEnumerable<OCCI_ITEM_PROPERTY> sizeProps = properties.SelectMany(p => p.properties).Where(p => p.name.Equals(OcciItemBrowser._SizePropertyId, StringComparison.OrdinalIgnoreCase));
      // Example: sizes 4, 2 and 8 give an Alignment of 2.
      this._Alignment = (int)sizeProps.Min(p => (uint)p.value.value);
    }

    /// <summary>
    /// For string descriptions, the paired Size overwrites max_len; string items with no Size keep
    /// their own max_len.
    /// </summary>
    private static void CalcMaxLengthForStrings(IEnumerable<Tuple<OCCI_ITEM_DESC, OCCI_ITEM_PROPERTY_SET>> mergedDescriptionsAndProperties)
    {
      foreach (var item in mergedDescriptionsAndProperties.Where(i => i.Item1.datatype == OCCI_DATATYPE.OCCI_STRING))
      {
        OCCI_ITEM_PROPERTY sizeProp = item.Item2.properties.FirstOrDefault(i => i.name.Equals(OcciItemBrowser._SizePropertyId, StringComparison.OrdinalIgnoreCase));
        if (sizeProp != null)
        {
          item.Item1.max_len = Converters.ToUInt32(sizeProp.value.value);
        }
      }
    }

    public void MoveTo(string basePath)
    {
      // Null becomes empty, so later GetItems calls start from the root.
      this._EntryNode = basePath ?? string.Empty;
    }

    public IEnumerable<NodeInfo> GetItems(string basePath, bool deep, bool withBlob)
    {
      // With no entry node and no base path, it first tries a root named by the single separator.
      // If that root has no children, it falls through and browses the empty path, whose prefix
      // matches every name.
      if (string.IsNullOrEmpty(this._EntryNode) && string.IsNullOrEmpty(basePath))
      {
        NodeInfo rootnode = this.BuildNode(new string(OcciProvider.OcciNodeNameSperator, 1), deep, withBlob);
        if (rootnode.Children.Any())
        {
          return new[] { rootnode };
        }
      }
      
      // Example: entry "A" with base "B" gives "A", separator, "B"; entry "A" with empty base
      // gives "A"; an empty entry gives the base path unchanged.
      string path = (string.IsNullOrEmpty(this._EntryNode) ? string.Empty : (string.IsNullOrEmpty(basePath) ? this._EntryNode : this._EntryNode + OcciProvider.OcciNodeNameSperator)) + basePath;
      return new[] { this.BuildNode(path, deep, withBlob) };
    }

    /// <summary>
    /// Gets a value indicating whether this instance works with little endian.
    /// </summary>
    public bool IsLittleEndian
    {
      get
      {
        return this._IsLittleEndian;
      }
    }

    /// <summary>
    /// Gets a value indicating how the data is aligned.
    /// </summary>
    public int Alignment
    {
      get
      {
        return this._Alignment;
      }
    }

    /// <summary>
    /// Gets the node information
    /// </summary>
    /// <param name="path">Node path</param>
    /// <param name="deep">Indicates if it is a deep scan</param>
    /// <param name="withBlob">Indicates if it is with blobs</param>
    /// <returns>A node</returns>
    private NodeInfo BuildNode(string path, bool deep, bool withBlob)
    {
      if (path == null)
      {
        throw new ArgumentNullException("path");
      }

      // Appending the separator stops "AB" from matching under "A". An empty or separator-only
      // path is used as is, so the root gets no doubled separator.
      string subNamesBeginsWith = string.IsNullOrEmpty(path) || (path.Length == 1 && path[0] == OcciProvider.OcciNodeNameSperator) ? path : path + OcciProvider.OcciNodeNameSperator;
      OCCI_ITEM_DESC[] foundDescriptions = this._ItemDescriptions.Where(e => e.name.StartsWith(subNamesBeginsWith, StringComparison.Ordinal)).ToArray();

      List<ItemNodeBase> newItemNodes = new List<ItemNodeBase>();
      foreach (OCCI_ITEM_DESC itemDesc in foundDescriptions)
      {
        // The remainder after the prefix holds no separator only for items directly under this
        // path.
        if (itemDesc.name.Substring(subNamesBeginsWith.Length).Contains(OcciProvider.OcciNodeNameSperator) == false)
        {
          // Blob items are left out unless withBlob is set.
          if (withBlob == true || itemDesc.datatype != OCCI_DATATYPE.OCCI_BLOB)
          {
            newItemNodes.Add(new OcciItemFullInfo(itemDesc));
          }
        }
        
        if (deep == true)
        {
          // The first segment of the remainder names a sub-node. Each recursive call rescans every
          // description, so the work grows with depth.
          string subLocalNodeName = itemDesc.name.Substring(subNamesBeginsWith.Length);
          if (subLocalNodeName.Contains(OcciProvider.OcciNodeNameSperator) == true)
          {
            subLocalNodeName = subLocalNodeName.Substring(0, subLocalNodeName.IndexOf(OcciProvider.OcciNodeNameSperator));
            // Several items share a sub-node, so it is built only once; earlier NodeInfo children
            // are checked by LocalName.
            if (newItemNodes.OfType<NodeInfo>().Any(n => n.LocalName.Equals(subLocalNodeName, StringComparison.Ordinal)) == false)
            {
              newItemNodes.Add(this.BuildNode(subNamesBeginsWith + subLocalNodeName, true, withBlob));
            }
          }
        }
      }

      // When deep is false, sub-nodes are not returned at all, only the direct items.
      return new OcciNodeInfo(path, newItemNodes);
    }

    /// <summary>
    /// Does nothing; there are no resources to release.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// LocalName is the text after the last separator, or the whole name; a separator-only root
    /// name gives an empty LocalName.
    /// </summary>
    internal class OcciNodeInfo : NodeInfo
    {
      internal OcciNodeInfo(string fullName, IEnumerable<ItemNodeBase> childrens)
      {
        this.FullItemName = fullName;
        this.LocalName = fullName.Contains(OcciProvider.OcciNodeNameSperator) ? fullName.Substring(fullName.LastIndexOf(OcciProvider.OcciNodeNameSperator) + 1) : fullName;
        this.Children = childrens;
      }
    }

    /// <summary>
    /// PhysicalAddress is set to the full item name, and the local name is split off the same way
    /// as for nodes.
    /// </summary>
    internal class OcciItemFullInfo : ItemInfo
    {
      public OcciItemFullInfo(OCCI_ITEM_DESC itemDesc)
      {
        this.FullItemName = itemDesc.name;
        this.LocalName = itemDesc.name.Contains(OcciProvider.OcciNodeNameSperator) ? itemDesc.name.Substring(itemDesc.name.LastIndexOf(OcciProvider.OcciNodeNameSperator) + 1) : itemDesc.name;
        this.PhysicalAddress = itemDesc.name;
        this.AccessRight = OcciItemFullInfo.ConvertAccessRight(itemDesc.rwflag);

        this.NativeDataType = OcciProvider.ConvertDataType(itemDesc.datatype);
        this.CountElements = itemDesc.count_elements;
        this.MaximalLength = itemDesc.max_len;
      }

      /// <summary>
      /// Any flag other than read, write or read-write throws, which aborts BuildNode for the whole
      /// tree.
      /// </summary>
      private static AccessRights ConvertAccessRight(OCCI_ITEM_RWFLAG rwflag)
      {
        switch (rwflag)
        {
          case OCCI_ITEM_RWFLAG.OCCI_READ_ITEM:
            return AccessRights.Read;
          case OCCI_ITEM_RWFLAG.OCCI_WRITE_ITEM:
            return AccessRights.Write;
          case OCCI_ITEM_RWFLAG.OCCI_READWRITE_ITEM:
            return AccessRights.ReadWrite;
          default:
            throw new ArgumentOutOfRangeException("rwflag");
        }
      }
    }
  }
}
