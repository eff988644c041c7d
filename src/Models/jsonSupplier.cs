/*
 * Maps a supplier list response: SupplierRoot holds a message and an array of Datum, one per
 * supplier, whose fields match InsertSupplier's parameters. Timestamps parse to DateTimeOffset,
 * and deleted_at stays object so it accepts null or any JSON value.
 */
using System;

using Newtonsoft.Json;

namespace PelsaVo.Models
{
    public class SupplierRoot
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("data")]
        public Datum[] Data { get; set; }
    }

    public class Datum
    {
        /// <summary>
        /// A long here, whereas supplierModel.id is an int.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("activation_code")]
        public string ActivationCode { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("logo")]
        public string Logo { get; set; }

        [JsonProperty("deleted_at")]
        public object DeletedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTimeOffset UpdatedAt { get; set; }

        [JsonProperty("created_at")]
        public DateTimeOffset CreatedAt { get; set; }

        [JsonProperty("subscription")]
        public string Subscription { get; set; }
    }
}
