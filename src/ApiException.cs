/*
 * Carries an error code and status text out of a failing handler as an exception whose
 * ErrorResponse is a ready-made Response with MessageType "ApiErrorResponse". The exception's own
 * Message is the status text. JsonSerializer maps this same message type back to a plain Response
 * when such a reply is read.
 */
using System;
using Unity.Licensing.Ipc.Messages;

namespace Unity.Licensing.Ipc
{
    /// <summary>
    /// Api specialized Exception. When this exception is thrown to the Api Handler, the
    /// Api Framework will return an ApiErrorResponse message back to the client with the
    /// response code and status from the exception.
    /// </summary>
    public class ApiException : Exception
    {
        /// <summary>
        /// JsonSerializer registers this value as the key for decoding error replies into Response,
        /// so changing it changes which incoming messageType is accepted.
        /// </summary>
        public const string MessageType = "ApiErrorResponse";

        /// <summary>
        /// Api Error Response message object that gets returned from the Api Framework on Exception.
        /// </summary>
        public Response ErrorResponse { get; }

        /// <summary>
        /// Constructor for a new ApiException
        /// </summary>
        /// <param name="responseCode">Code to return</param>
        /// <param name="responseStatus">Status to return</param>
        public ApiException(int responseCode, string responseStatus) : base(responseStatus)
        {
            ErrorResponse = CreateResponse(responseCode, responseStatus);
        }

        /// <summary>
        /// Constructor for a new ApiException
        /// </summary>
        /// <param name="responseCode">Code to return</param>
        /// <param name="responseStatus">Status to return</param>
        /// <param name="innerException">Inner Exception</param>
        public ApiException(int responseCode, string responseStatus, Exception innerException) :
            base(responseStatus, innerException)
        {
            ErrorResponse = CreateResponse(responseCode, responseStatus);
        }

        /// <summary>
        /// Both constructors build the response here, so ErrorResponse is fixed at construction and
        /// always carries the shared MessageType.
        /// </summary>
        static Response CreateResponse(int responseCode, string responseStatus)
        {
            return new Response {MessageType = MessageType, ResponseCode = responseCode, ResponseStatus = responseStatus};
        }
    }
}
