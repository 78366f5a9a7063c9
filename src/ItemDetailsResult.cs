/*
 * Carries one item's details as settable properties, with Success and ErrorMessage beside the
 * data; strings left unset stay null, the flags false and LocalFileTime at DateTime.MinValue.
 */
using System;

namespace ZalneLin
{
    public class ItemDetailsResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string ID { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Thumbnail { get; set; }
        public string Publisher { get; set; }
        public string PriceLabel { get; set; }
        public string LatestVersion { get; set; }
        public string LatestSize { get; set; }
        public string CreatedAtRaw { get; set; }
        public string UpdatedAtRaw { get; set; }
        public string LastDownloadedAtRaw { get; set; }
        public string PurchasedAtRaw { get; set; }
        public string ZipPath { get; set; }
        public string SavePath { get; set; }
        public DateTime LocalFileTime { get; set; }
        public bool IsUpdateAvailable { get; set; }
    }
}
