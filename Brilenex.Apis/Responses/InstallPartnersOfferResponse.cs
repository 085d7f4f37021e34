/*
 * One bidder offer from the partner service, mapped by property name because no JSON attributes
 * are set. ToString joins all four values into one line such as
 * Id:7;Score:0.5;GenericId:g1;OfferUrl:x, with Score formatted in the current culture.
 */
namespace Brilenex.Apis.Responses
{
    public class InstallPartnersOfferResponse
    {
        public string Id { get; set; }
        public double Score { get; set; }
        public string GenericId { get; set; }
        public string OfferUrl { get; set; }

        public override string ToString() => string.Format("Id:{0};Score:{1};GenericId:{2};OfferUrl:{3}",
                                                           Id,
                                                           Score,
                                                           GenericId,
                                                           OfferUrl);
    }
}
