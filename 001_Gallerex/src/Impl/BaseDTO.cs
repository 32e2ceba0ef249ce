/*
 * Base class for server-response objects. Update parses a JSON reply into deserializedData, and
 * isOK checks that data's "status". On any status other than "ok", it fills the public error field
 * with the server's code, the mapped internal code and the message.
 */
using System.Collections.Generic;

namespace Gallerex.Impl
{
    public class BaseDTO
    {
        /// <summary>
        /// Starts as an empty ErrorDetail so it is never null; DeserializeError replaces the whole
        /// object instead of editing it.
        /// </summary>
        public ErrorDetail error = new ErrorDetail();
        protected System.Collections.IDictionary deserializedData;

        public BaseDTO()
        {
        }

        public virtual void Update(string json)
        {
            deserializedData = (System.Collections.IDictionary)Gallerex.Impl.Json.Deserialize(json);
        }

        public bool isOK()
        {
            // Needs an earlier Update or DeserializeError(string) call, or deserializedData is
            // null and this throws NullReferenceException. A "status" value that isn't a string
            // fails the cast.
            string status = (string)deserializedData["status"];
            if (status == "ok")
            {
                return true;
            }

            DeserializeError(deserializedData);
            return false;
        }

        /// <summary>
        /// Also replaces deserializedData, so a later isOK call reads this JSON.
        /// </summary>
        public void DeserializeError(string json)
        {
            deserializedData = (System.Collections.IDictionary)Gallerex.Impl.Json.Deserialize(json);
            DeserializeError(deserializedData);
        }

        public void DeserializeError(System.Collections.IDictionary data)
        {
            string status = (string)data["status"];
            if (status == "ok")
            {// OKなら抜ける
                return;
            }

            ErrorDetail error = new ErrorDetail();
            System.Collections.IDictionary errDetail = (System.Collections.IDictionary)data["error"];
            // "code" must be boxed as a long; any other boxed numeric type fails the unboxing
            // cast. That happens before this.error is reassigned, so the previous error stays in
            // place.
            error.ExCode = (long)errDetail["code"];
            error.InCode = Gallerex.GALLANO.ErrorCode.ConvertCodeExToIn(error.ExCode);
            error.Message = Gallerex.GALLANO.ErrorCode.GetErrorMessage(error.InCode);

            // Code and Detail repeat ExCode and Message for code that reads those fields instead.
            error.Code = error.ExCode;
            error.Detail = error.Message;

            this.error = error;
        }

    }
}
