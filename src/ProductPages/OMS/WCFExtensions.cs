/*
 * Places one order with the OrderPro service. Flat page fields are packed into an OrderRequest
 * with separate billing and shipping Address objects, and the endpoint URL is read from the
 * OrderProServiceUrl app setting. A single synchronous call then returns the service's
 * OrderResponse. Nothing is caught, so communication errors and service faults reach the caller.
 */
using System;
using System.Configuration;
using System.ServiceModel;
using api.orderpro.com.services._2011._04.types;

namespace OMS
{
    public static class WCFExtensions
    {
        public static OrderResponse CreateNewOrder(int visitId, string pid, string ipAddress,
                                                   string billingAddress1, string billingPhone, string billingCity, string billingEmail,
                                                   string billingFirstName, string billingLastName, string billingCounty, string billingZip,
                                                   string shippingAddress1, string shippingPhone, string shippingCity, string shippingEmail,
                                                   string shippingFirstName, string shippingLastName, string shippingCounty, string shippingZip,
                                                   string ccNumber, string cvv2, string nameOnCard, int expirationMonth, int expirationYear, int saleProcessId, int quantity)
        {
            OrderRequest request = new OrderRequest
            {
                VisitId = visitId, PID = pid, IPAddress = ipAddress,
                BillingAddress = new Address
                {
                    Address1 = billingAddress1, Phone = billingPhone, City = billingCity, Email = billingEmail,
                    FirstName = billingFirstName, LastName = billingLastName, County = billingCounty, Zip = billingZip
                },
                ShippingAddress = new Address
                {
                    Address1 = shippingAddress1, Phone = shippingPhone, City = shippingCity, Email = shippingEmail,
                    FirstName = shippingFirstName, LastName = shippingLastName, County = shippingCounty, Zip = shippingZip
                },
                CCNumber = ccNumber, CVV2 = cvv2, NameOnCard = nameOnCard, ExpirationMonth = expirationMonth, ExpirationYear = expirationYear,
                SaleProcessId = saleProcessId, Quantity = quantity
            };
            string url = ConfigurationManager.AppSettings["OrderProServiceUrl"];
            BasicHttpBinding binding = new BasicHttpBinding(new Uri(url).Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            // Disposing the factory closes the channel it created, so each order opens and tears
            // down its own connection.
            using (ChannelFactory<IOrderService> factory = new ChannelFactory<IOrderService>(binding, url))
            {
                return factory.CreateChannel().CreateNewOrder(request);
            }
        }
    }
}
