/*
 * Maps a JSON response through Newtonsoft.Json attributes: InstallerRoot holds a message and a
 * Data object, which nests one Device, one Installer and one Supplier. Each JsonProperty gives the
 * JSON key, so the PascalCase property names can differ from the snake_case keys. Timestamps are
 * parsed into DateTimeOffset, so a value that cannot be read as a date makes deserialization fail.
 * deleted_at stays object and so accepts whatever JSON value appears there, including null.
 */
using System;
using Newtonsoft.Json;

namespace PelsaVo.Models
{
    public class InstallerRoot
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("data")]
        public Data Data { get; set; }
    }

    /// <summary>
    /// The class is named Data, the same as the InstallerRoot property that holds it.
    /// </summary>
    public class Data
    {
        [JsonProperty("Device")]
        public Device Device { get; set; }

        [JsonProperty("Installer")]
        public Installer Installer { get; set; }

        [JsonProperty("Supplier")]
        public Supplier Supplier { get; set; }
    }

    public class Device
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("installer_id")]
        public long InstallerId { get; set; }

        [JsonProperty("device_uuid")]
        public string DeviceUuid { get; set; }

        [JsonProperty("deleted_at")]
        public object DeletedAt { get; set; }

        [JsonProperty("created_at")]
        public DateTimeOffset CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTimeOffset UpdatedAt { get; set; }
    }

    public class Installer
    {
        [JsonProperty("provider_id")]
        public long ProviderId { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("updated_at")]
        public DateTimeOffset UpdatedAt { get; set; }

        [JsonProperty("created_at")]
        public DateTimeOffset CreatedAt { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }
    }

    /// <summary>
    /// Carries the same fields that InsertSupplier takes, but Id here is a long while
    /// supplierModel.id is an int, so a caller storing it must convert.
    /// </summary>
    public class Supplier
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("logo")]
        public string Logo { get; set; }

        [JsonProperty("created_at")]
        public DateTimeOffset CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTimeOffset UpdatedAt { get; set; }

        [JsonProperty("activation_code")]
        public string ActivationCode { get; set; }

        [JsonProperty("deleted_at")]
        public object DeletedAt { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("subscription")]
        public string Subscription { get; set; }
    }
}
