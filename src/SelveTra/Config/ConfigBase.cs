/*
 * Keeps string settings loaded from an XML file whose "settings" root holds one child element per
 * name/value pair. The constructor loads them only if the file already exists; otherwise the map
 * stays null, so reads return empty strings and writes are dropped until a refresh. Each accepted
 * write rewrites the whole file from the map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SelveTra.Config
{
    public abstract class ConfigBase
    {
        #region ====构造函数====

        protected ConfigBase(string _xmlPath)
        {
            m_xmlPath = _xmlPath;
            Init();
        }

        #endregion


        ///刷新配置
        protected void _RefreshConfigs()
        {
            // Unlike Init, this always leaves a non-null map (an empty one if the file is
            // missing), so later SetValue calls start saving and will create the file.
            m_settingsDic = LoadSettings(m_xmlPath);
        }



        protected Dictionary<string, string> m_settingsDic = null;
        protected string m_xmlPath;


        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            if (File.Exists(m_xmlPath))
            {
                m_settingsDic = LoadSettings(m_xmlPath);
            }
        }



        /// <summary>
        /// 获取配置参数
        /// </summary>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string GetValue(string key)
        {
            if ((m_settingsDic != null) && (m_settingsDic.ContainsKey(key)))
            {
                return m_settingsDic[key];
            }
            // A missing key and a null map both give string.Empty, so callers cannot tell an
            // absent setting from an empty one.
            return string.Empty;
        }

        /// <summary>
        /// 设置配置参数，该参数会自动保存
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void SetValue(string key, string value)
        {
            // The map is null only when the file was absent at construction and no refresh has
            // run; the value is then discarded silently.
            if (m_settingsDic != null)
            {
                m_settingsDic[key] = value;
                ///保存参数配置
                SaveSettings(m_settingsDic);
            }
        }




        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private Dictionary<string, string> LoadSettings(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return new Dictionary<string, string>();
            }
            var settings = new Dictionary<string, string>();
            var doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(filePath);

            var rootNode = doc.SelectSingleNode("settings");
            foreach (XmlNode node in rootNode.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Comment)
                {
                    // Add throws on a repeated element name, so a file containing two elements
                    // with the same name fails to load.
                    settings.Add(node.Name, node.InnerText);
                }
            }
            return settings;
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        /// <param name="settings"></param>
        private void SaveSettings(Dictionary<string, string> settings)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            var xmlWriterSetting = new XmlWriterSettings();
            xmlWriterSetting.Indent = true;
            // Creating the writer on the path overwrites the file; for example, key Port with
            // value 80 is written as <Port>80</Port>.
            using (var xmlWriter = XmlWriter.Create(m_xmlPath, xmlWriterSetting))
            {
                xmlWriter.WriteStartElement("settings");

                foreach (var setting in settings.Keys)
                {
                    xmlWriter.WriteElementString(setting, settings[setting]);
                }

                xmlWriter.WriteEndElement();
            }
        }
       
    }
}
