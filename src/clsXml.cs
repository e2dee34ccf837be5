/*
 * Converts between XML text or files and DataSets. Reading passes an XmlTextReader with no
 * resolver to DataSet.ReadXml, and writing uses DataSet.GetXml. Every method catches exceptions
 * and passes the message to clsJavaScript.Show. A failed read therefore returns an empty or partly
 * filled DataSet, and a failed DataSetToXML returns null.
 */
using System;
using System.Data;
using System.Xml;
using System.IO;

namespace MiteTo
{
    /// <summary>
    /// 负责将XML文件转化为数据集.
    /// </summary>
    public class clsXml
    {


        /// <summary>
        /// 由XML得到数据集
        /// </summary>
        /// <param name="xmlData">XML 文件</param>
        /// <returns>返回数据集</returns>
        public static DataSet XMLToDataSet(string xmlData)
        {
            DataSet xmlDS = new DataSet();
            StringReader stream = null;
            XmlTextReader reader = null;
            try
            {
                stream = new StringReader(xmlData);
                reader = new XmlTextReader(stream);
                // With a null resolver, external DTDs and entities named in the XML are not
                // fetched.
                reader.XmlResolver = null;
                xmlDS.ReadXml(reader);
                reader.Close();
            }
            catch (Exception ex)
            {
                clsJavaScript.Show(ex.Message);

            }
            return xmlDS;
        }

        /// <summary>
        /// 由XML文件路径返回数据集
        /// </summary>
        /// <param name="xmlFile">XML文件路径</param>
        /// <returns>返回数据集</returns>
        public static DataSet XMLFileToDataSet(string xmlFile)
        {
            StringReader stream = null;
            XmlTextReader reader = null;
            DataSet xmlDS = new DataSet();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(xmlFile);
                // The file is parsed into an XmlDocument, written back out through InnerXml and
                // parsed again, so ReadXml works from a string as XMLToDataSet does.
                stream = new StringReader(doc.InnerXml);
                reader = new XmlTextReader(stream);
                reader.XmlResolver = null;
                xmlDS.ReadXml(reader);
                reader.Close();
            }
            catch (Exception ex)
            {
                clsJavaScript.Show(ex.Message);

            }
            return xmlDS;
        }

        /// <summary>
        /// 返回数据集 xml 文本
        /// </summary>
        /// <param name="xmlDS">数据集</param>
        /// <returns>返回 xml 文本</returns>
        public static string DataSetToXML(DataSet xmlDS)
        {
            string xmlData = null;
            try
            {
                // GetXml returns the data only, without the schema, so column types are not kept
                // in the text.
                xmlData = xmlDS.GetXml();
            }
            catch (Exception ex)
            {
                clsJavaScript.Show(ex.Message);
            }

            return xmlData;
        }

        /// <summary>
        /// 数据集保存成xml文件 
        /// </summary>
        /// <param name="xmlDS">数据集</param>
        /// <param name="xmlFile">xml文件的物理路径</param>        
        public static void ConvertDataSetToXMLFile(DataSet xmlDS, string xmlFile)
        {
            try
            {
                string strXml = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>";

                // GetXml emits no XML declaration, so one naming UTF-8 is prefixed before the text
                // goes to clsFileOperations.newsFile.
                strXml += xmlDS.GetXml();
                clsFileOperations.newsFile(xmlFile, strXml, "utf-8");

            }
            catch (Exception ex)
            {
                clsJavaScript.Show(ex.Message);

            }
        }
    }
}
