/*
 * Defines the WCF contract for placing an order: a single CreateNewOrder operation that takes an
 * OrderRequest, with billing and shipping Address objects and card fields. It returns an
 * OrderResponse carrying a status and either an error text or order ids. The client in
 * WCFExtensions and the host the tests run both compile against these same types.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

namespace api.orderpro.com.services._2011._04.types
{
    [ServiceContract]
    public interface IOrderService
    {
        [OperationContract]
        OrderResponse CreateNewOrder(OrderRequest request);
    }

    public enum OrderRequestStatusEnum
    {
        /// <summary>
        /// DataContractSerializer sends enum members by name, so renaming one changes the value on
        /// the wire.
        /// </summary>
        Approved,
        Decline,
        Error
    }

    /// <summary>
    /// Only [DataMember] properties are serialized. The data contract namespace comes from the CLR
    /// namespace, so both sides must use this one.
    /// </summary>
    [DataContract]
    public class Address
    {
        [DataMember] public string Address1 { get; set; }
        [DataMember] public string Phone { get; set; }
        [DataMember] public string City { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public string FirstName { get; set; }
        [DataMember] public string LastName { get; set; }
        [DataMember] public string County { get; set; }
        [DataMember] public string Zip { get; set; }
    }

    [DataContract]
    public class OrderRequest
    {
        [DataMember] public int VisitId { get; set; }
        [DataMember] public string PID { get; set; }
        [DataMember] public string IPAddress { get; set; }
        [DataMember] public Address BillingAddress { get; set; }
        [DataMember] public Address ShippingAddress { get; set; }
        [DataMember] public string CCNumber { get; set; }
        [DataMember] public string CVV2 { get; set; }
        [DataMember] public string NameOnCard { get; set; }
        [DataMember] public int ExpirationMonth { get; set; }
        [DataMember] public int ExpirationYear { get; set; }
        [DataMember] public int SaleProcessId { get; set; }
        [DataMember] public int Quantity { get; set; }
    }

    [DataContract]
    public class OrderResponse
    {
        [DataMember] public OrderRequestStatusEnum Status { get; set; }
        [DataMember] public string ErrorMessage { get; set; }
        [DataMember] public string CustomerExternalId { get; set; }
        [DataMember] public string OrderId { get; set; }
    }
}
