/*
 * Identifies a data item in one of two ways: by a path into the item manager configuration, or by
 * a physical provider id and item id with an optional server dictionary, with Mode recording
 * which. A config-path address gets its provider, item id and server entries only when Init looks
 * the path up in an ItemManagerConfig and reads the matching PLC item factory provider. Equals and
 * GetHashCode compare addresses by value rather than by reference. The copy constructor and
 * CloneServer give each copy its own server dictionary, and Item keeps such a clone of the address
 * it is given.
 */
namespace MiveTra.Base.Communication.Items
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using MiveTra.Base.Communication.Items.Config;
    using MiveTra.Base.Communication.Items.Provider;

    /// <summary>
    /// Item address to use with <see cref="MiveTra.Base.Communication.Items.Item"/>.
    /// </summary>
    public class Address : ICloneable
    {
        /// <summary>
        /// Initializes a new instance of the Address class.
        /// </summary>
        /// <param name="configPath">Path in configuration of item</param>
        public Address(string configPath)
        {
            Mode = AddressType.ConfigPath;
            // Empty strings are rejected as well as null, and both raise ArgumentNullException.
            if (string.IsNullOrEmpty(configPath))
            {
                throw new ArgumentNullException("configPath");
            }

            // Provider, ItemId and Server stay null here until Init fills them from the
            // configuration.
            ConfigPath = configPath;
        }

        /// <summary>
        /// Initializes a new instance of the Address class.
        /// </summary>
        /// <param name="provider">Provider<para/><seealso cref="MiveTra.Base.Communication.Items.Provider.PlcItemFactoryDriver"/></param>
        /// <param name="itemId">Item identifier (e.g. OPC path / DAIS DBNo)</param>
        /// <param name="server">Server Address<para/><seealso cref="MiveTra.Base.Communication.Items.Provider.PlcItemFactoryServerAddress"/></param>
        /// <remarks>
        /// Example<para/>
        /// ITEMMANAGER MANAGER2<para/>
        /// MANAGER2.ITEM[0].PROVIDER = PLCITEMFACTORY<para/>
        /// MANAGER2.ITEM[0].ADDRESS = BC.QSP.RECIPE.recipeName<para/>
        /// <para/>
        /// MANAGER2.ITEM[1:3].PROVIDER = PLCITEMFACTORY<para/>
        /// MANAGER2.ITEM[1:3].ADDRESS = BC.QSP.RECIPE.recipeValue[1:3]<para/>
        /// <para/>
        /// PlcItemFactory PlcItemFactory1;<para/>
        /// PlcItemFactory PlcItemFactory2;<para/>
        /// OPC / DAIS:<para/>
        /// Address address = new Address(PlcItemFactory1.Id, @"BC.QSP.RECIPE.recipeName");<para/>
        /// <para/>
        /// DAIS:<para/> 
        /// Address address = new Address(PlcItemFactory2.Id, @"DB9000.DBW0");<para/>
        /// <para/>
        /// {PlcItemFactory1.Id}.ITEM[0].STRING = BC.QSP.RECIPE.recipeName<para/>
        /// {PlcItemFactory1.Id}.ITEM[1:3].STRING = BC.QSP.RECIPE.recipeValue[1:3]<para/>
        /// {PlcItemFactory2.Id}.ITEM[0].STRING = DB9000.DBW0<para/>
        /// </remarks>
        public Address(string provider, string itemId, Dictionary<Enum, string> server = null)
        {
            // A physical address needs no configuration lookup, so Init returns success at once
            // for it.
            Mode = AddressType.Physical;
            if (string.IsNullOrEmpty(provider))
            {
                throw new ArgumentNullException("provider");
            }

            if (string.IsNullOrEmpty(itemId))
            {
                throw new ArgumentNullException("itemId");
            }

            Provider = provider;
            ItemId = itemId;
            // The caller's dictionary is copied, so later changes to it do not reach this address;
            // a null argument stays null.
            Server = CloneServer(server);
        }

        /// <summary>
        /// Copy constructor 
        /// </summary>
        /// <param name="value">value to copy</param>
        internal Address(Address value)
        {
            // Every field is copied, including Mode. The server dictionary is copied rather than
            // shared, so changing the copy's entries leaves the source unchanged.
            ConfigPath = value.ConfigPath;
            ItemId = value.ItemId;
            Provider = value.Provider;
            Server = CloneServer(value.Server);
            Mode = value.Mode;
        }

        /// <summary>
        /// Clone dictionary
        /// </summary>
        /// <param name="server">Server address dictionary to clone</param>
        /// <returns>Cloned dictionary</returns>
        private static Dictionary<Enum, string> CloneServer(Dictionary<Enum, string> server)
        {
            // A null input gives null, not an empty dictionary, and Equals treats a null Server
            // and an empty one as different.
            Dictionary<Enum, string> returnValue = null;

            if (server != null)
            {
                returnValue = new Dictionary<Enum, string>();
                foreach (KeyValuePair<Enum, string> pair in server)
                {
                    returnValue.Add(pair.Key, pair.Value);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Override equals method
        /// </summary>
        /// <param name="obj">Address to compare</param>
        /// <returns>True = same values</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The exact type is compared, so an instance of a derived type never equals an
            // Address.
            if (!obj.GetType().Equals(typeof(Address)))
            {
                return false;
            }

            Address check = (Address)obj;

            if (Mode != check.Mode)
            {
                return false;
            }

            // String inequality here is ordinal and case-sensitive, so "A.B" and "a.b" are
            // different addresses.
            if (ConfigPath != check.ConfigPath)
            {
                return false;
            }

            if (ItemId != check.ItemId)
            {
                return false;
            }

            if (Provider != check.Provider)
            {
                return false;
            }

            // Server is checked for null on both sides: when only one Server is null, the
            // addresses do not count as equal.
            if (Server != null)
            {
                // The counts must match first; then finding every key of this side in the other
                // proves both have the same key set.
                if (check.Server == null || Server.Count != check.Server.Count)
                {
                    return false;
                }

                foreach (KeyValuePair<Enum, string> pair in Server)
                {
                    string value;
                    if (check.Server.TryGetValue(pair.Key, out value))
                    {
                        // Server values are compared with ordinal string equality.
                        if (!value.Equals(pair.Value))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else if (check.Server != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Override GetHashCode 
        /// </summary>
        /// <returns>hash code</returns>
        public override int GetHashCode()
        {
            // The hash uses only fields that Equals also compares, so equal addresses always hash
            // alike.
            switch (Mode)
            {
                case AddressType.ConfigPath:
                    return ConfigPath.GetHashCode();
                case AddressType.Physical:
                    // Only the server entry count enters the hash, not its contents. Addresses
                    // that differ only in server values therefore collide but stay unequal; for
                    // example, three entries add 3 by XOR to the provider and item id hashes.
                    return Provider.GetHashCode() ^ ItemId.GetHashCode() ^ (Server == null ? 0 : Server.Count);
            }

            // Any Mode other than the two cases above falls back to the reference-based hash.
            return base.GetHashCode();
        }

        /// <summary>
        /// Init address
        /// </summary>
        /// <param name="config">item manger configuration</param>
        /// <returns>error item</returns>
        internal ItemResult Init(Config.ItemManagerConfig config)
        {
            // Init only resolves config-path addresses.
            if (Mode == AddressType.Physical)
            {
                return new ItemResult(null);
            }

            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            ItemConfigItem configItem = null;
            if (!config.ItemConfigDictionary.TryGetValue(ConfigPath, out configItem))
            {
                // On this failure and on the deactivated case below, Provider, ItemId and Server
                // keep their earlier values.
                return new ItemResult(null, ResultCode.ConfigurationNotFound, string.Format(CultureInfo.InvariantCulture, "Item {0} not found", ConfigPath));
            }

            if (configItem.Deactivated)
            {
                return new ItemResult(null, ResultCode.Deactivated, "Item is deactivated in the configuration");
            }

            // Mode stays ConfigPath after resolving, so ToString and GetHashCode still go by
            // ConfigPath even though Provider and ItemId are now set.
            Provider = configItem.Provider;
            ItemId = configItem.Address;
            // Provider ids match case-insensitively. A matching provider that is not a
            // PlcItemFactoryBase is skipped and the search goes on. If nothing matches, Server is
            // left unchanged and Init still reports success.
            foreach (BaseProvider provider in config.Providers)
            {
                if (!provider.Id.Equals(Provider, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (provider is PlcItemFactoryBase)
                {
                    // A fresh dictionary is built on each call, so repeated Init calls do not add
                    // duplicate keys.
                    Dictionary<Enum, string> server = new Dictionary<Enum, string>();
                    PlcItemFactoryDais dais = provider as PlcItemFactoryDais;
                    if (dais != null)
                    {
                        // The driver is stored as the enum member's name. DAIS and OPC store a
                        // host name and a server name, ADS stores a net id and a port, and OPC UA
                        // stores a URL and a namespace.
                        server.Add(PlcItemFactoryServerAddress.Driver, PlcItemFactoryDriver.DAIS.ToString());
                        server.Add(PlcItemFactoryServerAddress.HostName, dais.HostName);
                        server.Add(PlcItemFactoryServerAddress.ServerName, dais.ServerName);
                    }
                    else
                    {
                        PlcItemFactoryOpc opc = provider as PlcItemFactoryOpc;
                        if (opc != null)
                        {
                            server.Add(PlcItemFactoryServerAddress.Driver, PlcItemFactoryDriver.OPC.ToString());
                            server.Add(PlcItemFactoryServerAddress.HostName, opc.HostName);
                            server.Add(PlcItemFactoryServerAddress.ServerName, opc.ServerName);
                        }
                        else
                        {
                            PlcItemFactoryAds ads = provider as PlcItemFactoryAds;
                            if (ads != null)
                            {
                                server.Add(PlcItemFactoryServerAddress.Driver, PlcItemFactoryDriver.ADS.ToString());
                                server.Add(PlcItemFactoryServerAddress.AmsNetId, ads.AmsNetId);
                                server.Add(PlcItemFactoryServerAddress.Port, ads.Port);
                            }
                            else
                            {
                                PlcItemFactoryOpcUA opcUA = provider as PlcItemFactoryOpcUA;
                                if (opcUA != null)
                                {
                                    server.Add(PlcItemFactoryServerAddress.Driver, PlcItemFactoryDriver.OPC_UA.ToString());
                                    server.Add(PlcItemFactoryServerAddress.Url, opcUA.Url);
                                    server.Add(PlcItemFactoryServerAddress.Namespace, opcUA.Namespace);
                                }
                                else
                                {
                                    // Any other PLC item factory type ends Init with
                                    // UnknownProvider. Provider and ItemId have already been
                                    // overwritten at this point, but Server has not.
                                    return new ItemResult(null, ResultCode.UnknownProvider, string.Format(CultureInfo.InvariantCulture, "Unknown PLCITEMFACTORY provider {0}", provider.Id));
                                }
                            }
                        }
                    }

                    // Any earlier Server dictionary is replaced, and break stops at the first
                    // matching factory.
                    Server = server;
                    break;
                }
            }

            // The result carries no item; Item.Init rebuilds it with the item and the same code
            // and text.
            return new ItemResult(null);
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        /// <returns>Address as string</returns>
        public override string ToString()
        {
            switch (Mode)
            {
                case AddressType.ConfigPath:
                    return ConfigPath;
                case AddressType.Physical:
                    string str;
                    // For provider P1, a single Driver entry OPC and item id X, the result is
                    // "Provider: P1 Server: Driver = OPCItemIdr: X".
                    str = string.Format(CultureInfo.InvariantCulture, "Provider: {0}", Provider);
                    if (Server != null)
                    {
                        // Entries are appended in the dictionary's enumeration order, each with
                        // its enum key name.
                        System.Collections.IDictionaryEnumerator enumerator = Server.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            str += string.Format(CultureInfo.InvariantCulture, " Server: {0} = {1}", enumerator.Key.ToString(), enumerator.Value);
                        }
                    }

                    str += string.Format(CultureInfo.InvariantCulture, "ItemIdr: {0}", ItemId);
                    return str;
                default:
                    // Any other Mode gives an empty string.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Address type
        /// </summary>
        public AddressType Mode { get; internal set; }

        /// <summary>
        /// Provider<para/><seealso cref="MiveTra.Base.Communication.Items.Provider.PlcItemFactoryDriver"/>
        /// </summary>
        public string Provider { get; internal set; }

        /// <summary>
        /// Item idenifier (e.g. OPC path / DAIS DBNo)
        /// </summary>
        public string ItemId { get; internal set; }

        /// <summary>
        /// Server Address<para/><seealso cref="MiveTra.Base.Communication.Items.Provider.PlcItemFactoryServerAddress"/>
        /// </summary>
        public Dictionary<Enum, string> Server { get; internal set; }

        /// <summary>
        /// Path in configuration<para/>
        /// <example>
        /// Example<para/>
        /// ITEMMANAGER MANAGER2<para/>
        /// MANAGER2.ITEM[0].ADDRESS = BC.QSP.RECIPE.recipeName<para/>
        /// <para/>
        /// MANAGER2.ITEM[1:3].ADDRESS = BC.QSP.RECIPE.recipeValue[1:3]<para/>
        /// </example>
        /// </summary>
        public string ConfigPath { get; internal set; }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>cloned value</returns>
        public object Clone()
        {
            // The copy constructor copies the server dictionary too, so the clone shares no
            // dictionary with this address.
            return new Address(this);
        }
    }
}
