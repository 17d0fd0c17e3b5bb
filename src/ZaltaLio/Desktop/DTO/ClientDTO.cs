/*
 * Defines the shapes of data exchanged with the service as JSON through Newtonsoft.
 * ClientRequestDTO is sent as the request body. ClientResultDTO is read from responses and carries
 * signatures, update and diagnostic flags and a list of ParamDTO name/value pairs. SignatureDTO
 * holds a name with two template strings, and ImageDTO pairs a name with a Uri.
 */
using ZaltaLio.Desktop.Utils;
using System;
using System.Collections.Generic;

namespace ZaltaLio.Desktop.DTO
{
    public class ClientRequestDTO
    {
        #region Constructor

        public ClientRequestDTO()
        {

        }

        #endregion

        #region Property

        public string ApiKey { get; set; }
        public string UserName { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Filled only by PostLog, where it holds the reported exception already serialised as
        /// JSON.
        /// </summary>
        public string DiagnosticReport { get; set; }

        #endregion Property
    }



    public class ClientResultDTO
    {
        #region Constructor

        public ClientResultDTO()
        {

        }

        #endregion

        #region Property

        /// <summary>
        /// Both lists stay null when the response omits them, and the two flags default to false.
        /// </summary>
        public List<SignatureDTO> Signatures{ get; set; }

        public bool AutoUpdate { get; set; }

        public bool DiagnosticMode { get; set; }
        public List<ParamDTO> AppParams { get; set; }

        #endregion Property
    }

    public class ParamDTO
    {
        public int Id { get; set; }

        public string ParamName{ get; set; }

        public string ParamValue { get; set; }
    }


    public class ImageDTO
    {
        public string Name { get; set; }
        public Uri Uri { get; set; }
    }
    public class SignatureDTO
    {
        public string Name { get; set; }
        public string Template { get; set; }
        public string TemplateLight { get; set; }
    }

}
