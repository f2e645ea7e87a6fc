// Stand-in for the OrderPro order and billing service, which is not rebuilt: it hosts the page's
// service contract and answers every order Decline (unpaid). Only a test's own call sets another answer.
using System;
using System.ServiceModel;
using System.Threading;
using api.orderpro.com.services._2011._04.types;

namespace OrderPro
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class OrderService : IOrderService
    {
        public static OrderRequestStatusEnum Status = OrderRequestStatusEnum.Decline;

        public static string ErrorMessage = "Your card was declined.";

        public OrderResponse CreateNewOrder(OrderRequest request)
        {
            OrderResponse response = new OrderResponse { Status = Status };
            if (Status == OrderRequestStatusEnum.Approved)
            {
                response.OrderId = Guid.NewGuid().ToString("N");
                response.CustomerExternalId = Guid.NewGuid().ToString();
            }
            else
            {
                response.ErrorMessage = ErrorMessage;
            }
            return response;
        }

        public static ServiceHost Open(string address)
        {
            ServiceHost host = new ServiceHost(new OrderService());
            host.AddServiceEndpoint(typeof(IOrderService), new BasicHttpBinding(), address);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            using (Open(args[0]))
            {
                Console.WriteLine("OrderPro stand-in at " + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
