/*
 * Loads the settings from Configs/Config.xml beside the executing assembly with XmlSerializer,
 * producing one group for web API authentication and one for printer selection. XML elements that
 * are absent keep the defaults set by the parameter class constructors.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace GarbeVel.ECF.config
{
    public class Configuracao
    {
        public ParametrosAutenticacao ParametrosAutenticacao { get; set; }

        public ParametrosImpressao ParametrosImpressao { get; set; }

        public Configuracao ObterConfig()
        {
            Configuracao objConfig = new Configuracao();
            var installPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Configs");
            var configPath = Path.Combine(installPath, "Config.xml");
            
            // The Configs folder is created on first run even when no file exists yet.
            if (!Directory.Exists(installPath))
                Directory.CreateDirectory(installPath);

            // Without the file, the fresh Configuracao is returned with both parameter groups
            // null.
            if (File.Exists(configPath))
            {
                using (var reader = XmlReader.Create(configPath))
                {
                    try
                    {
                        var deserializer = new XmlSerializer(typeof(Configuracao));
                        objConfig = deserializer.Deserialize(reader) as Configuracao;
                        reader.Close();
                    }
                    catch (Exception)
                    {
                        // Deserialization errors are rethrown after the reader is closed.
                        reader.Close();
                        throw;
                    }
                }
            }
            // A null result from the as cast is replaced by a fresh instance.
            return objConfig ?? new Configuracao();
        }
    }

    public class ParametrosImpressao
    {
        public int TipoImpressora { get; set; }
        /// <summary>
        /// Not read from the XML; starts empty and is set from the device at runtime.
        /// </summary>
        [XmlIgnore]
        public string Equipamento { get; set; }
        public ParametrosImpressao()
        {
            Equipamento = String.Empty;
        }
    }

    public class ParametrosAutenticacao
    {
        private const string ChavePublica = "CHAVE_PUBLICA_PLACEHOLDER";

        /// <summary>
        /// Armazena o Id da Empresa - Utilizado apenas para o Acumulo Diário de ECF
        /// </summary>
        public int Empresa { get; set; }
        public int Conexao { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        /// <summary>
        /// Endpoint names are appended to this path directly, so it must end with the path
        /// separator.
        /// </summary>
        public string CaminhoWebAPi { get; set; }
        /// <summary>
        /// Empty strings instead of null keep URL building and Uri.EscapeDataString working when
        /// these elements are absent from the XML.
        /// </summary>
        public ParametrosAutenticacao()
        {
            Usuario = String.Empty;
            Senha = String.Empty;
            CaminhoWebAPi = String.Empty;
        }
    }
}
