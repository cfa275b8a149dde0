/*
 * Converts between CultureInfo objects and Fentavan three-letter language codes in both
 * directions. The conversion starts from the Windows three-letter language name and renames a few
 * names through a fixed rule table. Both directions share one case-insensitive cache of
 * code-to-culture pairs, guarded by a single lock. The cache starts with three preset entries and
 * grows as conversions succeed. Culture-to-code scans the cache by value before computing a code,
 * while code-to-culture applies a special alias, checks the cache, then searches every culture the
 * runtime knows; a failed search is logged and thrown as ArgumentException.
 */
using System;
using System.Collections;
using System.Globalization;

using MiveTra.Base.Logging;


namespace MiveTra.Base
{
    /// <summary>
    /// 语言类型
    /// </summary>
    public static class LanguageConverter
    {
        /// <summary>
        /// 日志。
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(LanguageConverter));


        /// <summary>
        /// 精灵三字符和Windows三字符对应关系。
        /// </summary>
        private static readonly Hashtable _ThreeLettersFentavanRules = new Hashtable(StringComparer.OrdinalIgnoreCase)
                                                                          {
                                                                              {"CSY", "CES"}, //捷克
                                                                              {"FAR", "FAS"}, //波斯
                                                                              {"PLK", "POL"}, //波兰
                                                                              {"ROM", "RON"}, //罗马尼亚
                                                                              {"SKY", "SLK"}, //斯洛伐克
                                                                              {"TRK", "TUR"}, //土耳其
                                                                              {"LTH", "LIT"}, //立陶宛
                                                                              {"LVI", "LAV"}, //拉脱维亚
                                                                              {"BGR", "BUL"}, //保加拉
                                                                              {"ETI", "EST"}//爱沙尼亚
                                                                          };


        /// <summary>
        /// 特殊转换规则
        /// </summary>
        private static readonly Hashtable _FentavanThreeLettersSpeicalConvertRules = new Hashtable(StringComparer.OrdinalIgnoreCase)
                                                                                        {
                                                                                             { "ESP", "ESN" }//西班牙
                                                                                        };


        /// <summary>
        /// 语言精灵三个字符缓存
        /// </summary>
        private static readonly Hashtable _FentavanThreeLettersToCultureInfoCache = new Hashtable(StringComparer.OrdinalIgnoreCase)
                                                                                       {
                                                                                           {"CHS", new CultureInfo("zh-CN")}, //精灵的简体中文是CHS,对应的简体中文CultureInfo是zh-CN。
                                                                                           {"ARA", new CultureInfo("ar-AE")}, //精灵的阿拉伯文是ARA,对应的阿拉伯文CultureInfo是ar-AE。   
                                                                                            { "ESN", new CultureInfo("es-ES") }//西班牙
                                                                                       };



        /// <summary>
        /// 精灵支持的三个字符缓存的同步对象
        /// </summary>
        private static readonly object _FentavanThreeLettersToCultureInfoSync = new object();



        /// <summary>
        /// 根据CultureInfo获取精灵三个字符。
        /// </summary>
        /// <param name="cultureInfo">CultureInfo.</param>
        /// <returns>精灵三个字符。</returns>
        /// <exception cref="ArgumentNullException">cultureInfo is null.</exception>
        public static string CultureInfoToFentavanThreeLetters(CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                throw new ArgumentNullException("cultureInfo");
            }

            string currentFentavanThreeLetters;

            // The lock spans the cache scan and the later Add, because Hashtable enumeration
            // throws if another thread adds an entry mid-loop, and two threads could otherwise
            // both miss and add the same key.
            lock (_FentavanThreeLettersToCultureInfoSync)
            {
                foreach (DictionaryEntry entry in _FentavanThreeLettersToCultureInfoCache)
                {
                    // CultureInfo equality makes a culture equal to a preset, such as zh-CN,
                    // return the preset key ("CHS") instead of a computed Windows name.
                    if (entry.Value.Equals(cultureInfo))
                    {
                        return entry.Key as string;
                    }
                }

                currentFentavanThreeLetters = cultureInfo.ThreeLetterWindowsLanguageName;

                // The rule lookup ignores case: a culture whose Windows name is "CSY" yields
                // "CES", and names without a rule pass through unchanged.
                if (_ThreeLettersFentavanRules.ContainsKey(currentFentavanThreeLetters))
                {
                    currentFentavanThreeLetters = (string)_ThreeLettersFentavanRules[currentFentavanThreeLetters];
                }

                // Only the first culture seen for a code is stored, so later code-to-culture
                // lookups of that code return that first culture, not necessarily this argument.
                if (!_FentavanThreeLettersToCultureInfoCache.ContainsKey(currentFentavanThreeLetters))
                {
                    _FentavanThreeLettersToCultureInfoCache.Add(currentFentavanThreeLetters, cultureInfo);
                }
            }
            return currentFentavanThreeLetters;
        }


        /// <summary>
        /// 根据CultureInfo的Name获取精灵三个字符。
        /// </summary>
        /// <param name="cultureInfoName">CultureInfo的Name.</param>
        /// <returns>精灵三个字符。</returns>
        /// <exception cref="ArgumentNullException">cultureInfoName is null.</exception>
        public static string CultureInfoToFentavanThreeLetters(string cultureInfoName)
        {
            // Empty names are rejected too, with ArgumentNullException, although the CultureInfo
            // overload only checks null; an unknown name makes the CultureInfo constructor throw
            // CultureNotFoundException.
            if (string.IsNullOrEmpty(cultureInfoName))
            {
                throw new ArgumentNullException("cultureInfoName");
            }

            return CultureInfoToFentavanThreeLetters(new CultureInfo(cultureInfoName));
        }


        /// <summary>
        /// 根据值查找键
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <remarks>
        /// 支持大小写不敏感。
        /// </remarks>
        private static string FindKeyByValue(string value)
        {
            // Reverses the rule table by scanning its values, e.g. "ces" gives back "CSY". Null
            // means no rule produced this code. The value must not be null, since Equals is called
            // on it.
            foreach (DictionaryEntry entry in _ThreeLettersFentavanRules)
            {
                if (value.Equals((string)entry.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return (string)entry.Key;
                }
            }

            return null;
        }


        /// <summary>
        /// 根据精灵三个字符获取CultureInfo。
        /// </summary>
        /// <param name="fentavanThreeLetters">精灵三个字符。</param>
        /// <returns>CultureInfo。</returns>
        public static CultureInfo FentavanThreeLettersToCultureInfo(string fentavanThreeLetters)
        {
            if (string.IsNullOrEmpty(fentavanThreeLetters))
            {
                throw new ArgumentNullException("fentavanThreeLetters");
            }

            lock (_FentavanThreeLettersToCultureInfoSync)
            {
                // The alias runs before the cache check: "ESP" becomes "ESN" and then hits the
                // preset es-ES entry.
                if (_FentavanThreeLettersSpeicalConvertRules.ContainsKey(fentavanThreeLetters))
                {
                    fentavanThreeLetters = (string)_FentavanThreeLettersSpeicalConvertRules[fentavanThreeLetters];
                }

                // If we already know this language, return it.

                if (_FentavanThreeLettersToCultureInfoCache.ContainsKey(fentavanThreeLetters))
                {
                    return (CultureInfo)_FentavanThreeLettersToCultureInfoCache[fentavanThreeLetters];
                }

                // Search by the Windows name that produced the code: "CES" searches for "CSY",
                // while a code with no rule, such as "DEU", is searched as itself.
                string searchKey = FindKeyByValue(fentavanThreeLetters) ?? fentavanThreeLetters;

                // Try to find it one way or another.
                CultureInfo[] cinfos = CultureInfo.GetCultures(CultureTypes.AllCultures);

                // Only cultures whose name has a hyphen (a region part) can match. The first match
                // in GetCultures order wins, so that order decides the region returned for a
                // language.
                foreach (CultureInfo cinfo in cinfos)
                {
                    // One better have a CountryCode.
                    if (cinfo.Name.Contains("-") && string.Compare(cinfo.ThreeLetterWindowsLanguageName, searchKey, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // Cache the one we found for the future.
                        if (!_ThreeLettersFentavanRules.ContainsKey(fentavanThreeLetters))
                        {
                            // No duplicate-key exception is possible here, since the
                            // case-insensitive cache was already checked for this code. Codes that
                            // are themselves rule keys (Windows names like "CSY") are never cached
                            // and are searched on every call, while other codes are stored
                            // uppercased.
                            _FentavanThreeLettersToCultureInfoCache.Add(fentavanThreeLetters.ToUpperInvariant(), cinfo);
                        }

                        return cinfo;
                    }
                }
            }

            // Still no luck? Log and fail.
            _Logger.WarnFormat("Can't convert fentavanThreeLetters {0}", fentavanThreeLetters);
            // Reached only when no culture matched. The message shows the code after the ESP alias
            // was applied, not necessarily the caller's original text.
            throw new ArgumentException("Can't convert fentavanThreeLetters " + fentavanThreeLetters);
        }


        /// <summary>
        /// 根据精灵三个字符获取CultureInfo的Name。
        /// </summary>
        /// <param name="fentavanThreeLetters">精灵三个字符。</param>
        /// <returns>CultureInfo的Name。</returns>
        public static string FentavanThreeLettersToCultureInfoName(string fentavanThreeLetters)
        {
            // Inherits the argument checks and exceptions of FentavanThreeLettersToCultureInfo.
            return FentavanThreeLettersToCultureInfo(fentavanThreeLetters).Name;
        }
    }
}
