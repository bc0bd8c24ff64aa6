// Stand-in for the cross-store product of the in-app purchase plug-in: the store product's texts.
namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        public string title;
        public string price;
        public string description;

        public IAPProduct(GoogleSkuInfo info)
        {
            productId = info.productId;
            title = info.title;
            price = info.price;
            description = info.description;
        }
    }
}
