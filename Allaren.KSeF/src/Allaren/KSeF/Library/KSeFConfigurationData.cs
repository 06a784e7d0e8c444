/*
 * Supplies per-environment connection settings: the abstract base holds the relative API paths
 * shared by every environment, and each subclass adds only its own public key and base address.
 * Several paths are templates whose brace-delimited tokens, such as {PageSize} and {PageOffset},
 * are replaced by callers through plain string substitution before a request is built, so the
 * token text must stay exactly as written here. The paths carry no leading slash. KSeFProvider
 * creates one instance of each subclass and keys it by environment type.
 */
namespace Allaren.KSeF.Library
{
	/// <inheritdoc/>
	public abstract class KSeFConfigurationDataBase : IKSeFConfigurationData
	{
		/// <inheritdoc/>
		public abstract string PublicKey { get; }
		/// <inheritdoc/>
		public abstract string UrlBaseAddress { get; }
		/// <inheritdoc/>
		public string ApiAuthorizationChallengeAddress => @"api/online/Session/AuthorisationChallenge";
		/// <inheritdoc/>
		public string ApiInitSignedAddress => @"api/online/Session/InitSigned";
		/// <inheritdoc/>
		public string ApiCredentialGrantAddress => @"api/online/Credentials/Grant";
		/// <inheritdoc/>
		public string ApiCredentialStatusAddress => @"api/online/Credentials/Status";
		/// <inheritdoc/>
		public string ApiInitTokenAddress => @"api/online/Session/InitToken";
		/// <inheritdoc/>
		public string ApiSendInovoiceAddress => @"api/online/Invoice/Send";
		/// <inheritdoc/>
		public string ApiInvoiceStatusAddress => @"api/online/Invoice/Status/{InvoiceElementReferenceNumber}";
        /// <inheritdoc/>
        public string ApiInvoiceGetAddress => @"api/online/Invoice/Get/{KSeFReferenceNumber}";
        /// <inheritdoc/>
        public string ApiCommonSessionStatus => @"api/common/Status/{ReferenceNumber}";
        /// <inheritdoc/>
        public string ApiActiveSessionStatus => @"api/common/Status/?PageSize={PageSize}&PageOffset={PageOffset}";
        /// <inheritdoc/>
        public string ApiSessionTerminate => @"api/online/Session/Terminate";

        /// <inheritdoc/>
        public string ApiQueryInvoiceSync => @"api/online/Query/Invoice/Sync?PageSize={PageSize}&PageOffset={PageOffset}";

    }

    /// <summary>
    /// Demo environment settings. With no access modifier the class is internal, so outside code
    /// reaches it only through KSeFProvider.GetConfigurationData.
    /// </summary>
    class KSeFConfigurationDataDemo : KSeFConfigurationDataBase
	{
		//https://ksef-demo.mf.gov.pl/client-app/security
		public override string PublicKey => @"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAwocTwdNgt2+PXJ2fcB7k1kn5eFUTXBeep9pHLx6MlfkmHLvgjVpQy1/hqMTFfZqw6piFOdZMOSLgizRKjb1CtDYhWncg0mML+yhVrPyHT7bkbqfDuM2ku3q8ueEOy40SEl4jRMNvttkWnkvf/VTy2TwA9X9vTd61KJmDDZBLOCVqsyzdnELKUE8iulXwTarDvVTx4irnz/GY+y9qod+XrayYndtU6/kDgasAAQv0pu7esFFPMr83Nkqdu6JD5/0yJOl5RShQXwlmToqvpih2+L92x865/C4f3n+dZ9bgsKDGSkKSqq7Pz+QnhF7jV/JAmtJBCIMylxdxI/xfDHZ5XwIDAQAB";
		/// <summary>
		/// Host root with no path or trailing slash; the relative API paths from the base class go
		/// after it.
		/// </summary>
		public override string UrlBaseAddress => "https://ksef-demo.mf.gov.pl";
	}

	/// <summary>
	/// Production settings. Keeping the key and the address in one class means choosing an
	/// environment switches both at once, so a key cannot be paired with another environment's
	/// host.
	/// </summary>
	class KSeFConfigurationDataProduction : KSeFConfigurationDataBase
	{
		/// <summary>
		/// Public key string for production; each environment class carries a different one.
		/// </summary>
		public override string PublicKey => @"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAtCVoNVHGeaOwmzuFMiScJozTbh+ULVtQYmRNTON+20ilBOqkHrJRUZCtXUg0w+ztYMvWFr4U74ykGMnEYODT7l2F8JGuJeE9YGK8hKqaY5h0YYxJW7fWybZOxQJhwXzuasjKt/OHYWrI6SmL96bSanr6MwGNr6yiNQV3R6EFB/wpZ4scwh8ZfEs0kk29uIgZVEbkq+9n/xRQjbAtaQs6eiDb4AUOBd7nm4+Uis5goHkjTtJwmhcpQq5Vw7lug3FUsn7/luNyCVhaR4BkpB3NVexxepYSByJneFrOgOh/3GilK2a47WPAEVG3hRQAiGBUR0m7Ev7WYboQtA1TI7hc6wIDAQAB";
		public override string UrlBaseAddress => "https://ksef.mf.gov.pl";
	}

	/// <summary>
	/// Test environment settings, built the same way as the demo and production classes.
	/// </summary>
	class KSeFConfigurationDataTest : KSeFConfigurationDataBase
	{
		//https://ksef-test.mf.gov.pl/client-app/security
		public override string PublicKey => @"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAuWosgHSpiRLadA0fQbzshi5TluliZfDsJujPlyYqp6A3qnzS3WmHxtwgO58uTbemQ1HCC2qwrMwuJqR6l8tgA4ilBMDbEEtkzgbjkJ6xoEqBptgxivP/ovOFYYoAnY6brZhXytCamSvjY9KI0g0McRk24pOueXT0cbb0tlwEEjVZ8NveQNKT2c1EEE2cjmW0XB3UlIBqNqiY2rWF86DcuFDTUy+KzSmTJTFvU/ENNyLTh5kkDOmB1SY1Zaw9/Q6+a4VJ0urKZPw+61jtzWmucp4CO2cfXg9qtF6cxFIrgfbtvLofGQg09Bh7Y6ZA5VfMRDVDYLjvHwDYUHg2dPIk0wIDAQAB";
		/// <summary>
		/// Must match the environment whose public key is given above.
		/// </summary>
		public override string UrlBaseAddress => "https://ksef-test.mf.gov.pl";
	}
}
