/*
 * Plain data classes that model requests and responses for the client module's REST calls, built
 * up by inheritance. CmRequest carries the context IDs (connector, card handle, client system,
 * mandant, user, workplace). StandardRequest adds user name and password, and each specific
 * request adds its own fields. StandardResponse carries a numeric code and an error text, which
 * its subclasses extend with a payload. The classes hold no logic beyond empty constructors.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Helper;
using Prilaria.AccountManager.Ausnahmen;

namespace Prilaria.AccountManager.Daten
{
    #region Daten
    public class CmRequest
    {
        #region Konstruktor
        public CmRequest()
        {
        }
        #endregion


        #region Metadaten
        public string konnektorId { get; set; }

        public string cardHandle { get; set; }

        public string clientSystemId { get; set; }

        public string mandantId { get; set; }

        public string userId { get; set; }

        public string workplaceId { get; set; }
        #endregion
    }
    

    /// <summary>
    /// Adds the account credentials that every derived request inherits along with the CmRequest
    /// context IDs.
    /// </summary>
    public class StandardRequest : CmRequest
    {
        #region Konstruktor
        public StandardRequest()
        {
        }
        #endregion


        #region Metadaten
        public string username { get; set; }

        public string password { get; set; }
        #endregion
    }


    public class KimVersionRequest : StandardRequest
    {
        #region Konstruktor
        public KimVersionRequest()
        {
        }
        #endregion


        #region Metadaten
        public string version { get; set; }
        #endregion
    }


    /// <summary>
    /// Carries the current password, a new password and a reference ID in one request.
    /// </summary>
    public class RegisterRequest : StandardRequest
    {
        #region Konstruktor
        public RegisterRequest()
        {
        }
        #endregion
        

        #region Metadaten
        public string newPassword { get; set; }

        public string referenceId { get; set; }
        #endregion
    }


    public class PasswordRequest : StandardRequest
    {
        #region Konstruktor
        public PasswordRequest()
        {
        }
        #endregion


        #region Metadaten
        public string newPassword { get; set; }
        #endregion
    }


    /// <summary>
    /// Validity bounds are long values; the message and active flag travel alongside them.
    /// </summary>
    public class OOORequest : StandardRequest
    {
        #region Konstruktor
        public OOORequest()
        {
        }
        #endregion


        #region Metadaten
        public long validFrom { get; set; }

        public long validTo { get; set; }

        public string message { get; set; }

        public bool active { get; set; }
        #endregion
    }


    /// <summary>
    /// Adds a single otp string to the standard credentials.
    /// </summary>
    public class TIDRequest : StandardRequest
    {
        #region Konstruktor
        public TIDRequest()
        {
        }
        #endregion

        #region Metadaten
        public string otp { get; set; }
        #endregion
    }


    /// <summary>
    /// Base for all responses; code and errortext are the only fields shared by every response
    /// type.
    /// </summary>
    public class StandardResponse
    {
        #region Konstruktor
        public StandardResponse()
        {
        }
        #endregion


        #region Metadaten
        public int code { get; set; }

        public string errortext { get; set; }
        #endregion
    }


    /// <summary>
    /// Adds state, user name, KIM version and regStat to the common code and error text.
    /// </summary>
    public class StateResponse : StandardResponse
    {
        #region Konstruktor
        public StateResponse()
        {
        }
        #endregion


        #region Metadaten
        public string state { get; set; }

        public string username { get; set; }

        public string kimVersion { get; set; }

        public string regStat { get; set; }
        #endregion
    }


    /// <summary>
    /// Mirrors the four fields of OOORequest on the response side.
    /// </summary>
    public class OOOResponse : StandardResponse
    {
        #region Konstruktor
        public OOOResponse()
        {
        }
        #endregion


        #region Metadaten
        public long validFrom { get; set; }

        public long validTo { get; set; }

        public string message { get; set; }

        public bool active { get; set; }
        #endregion
    }


    public class OTPResponse : StandardResponse
    {
        #region Konstruktor
        public OTPResponse()
        {
        }
        #endregion


        #region Metadaten
        public string otp { get; set; }
        #endregion
    }
    #endregion
}
