/*
 * Pairs a directory view handle with the subscription context it was opened under.
 */
using Foundation.Shell.Contracts.V1.Common;
using Foundation.Shell.Contracts.V1.Directories;
using Foundation.Shell.Transport;

namespace Foundation.Shell.Engine.Internal;

internal sealed record DirectoryViewSubscriber(DirectoryViewHandle Handle, SubscriptionContext Ctx);
