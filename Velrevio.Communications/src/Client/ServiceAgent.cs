using System;
using System.ServiceModel;
using System.Threading;

namespace Velrevio.Communications.Client
{
    /// <summary>
    /// The base class for all service agents. A service agent procides a simple and consistent way
    /// to connect and disconnect to a WCF service. 
    /// </summary>
    /// <typeparam name="T">The WCF channel (interface) that provides the serviceAgents reference.</typeparam>
    public class ServiceAgent<T> where T : IClientChannel
    {
        /// <summary>
        /// Represents a dependency injection abstraction to override the ChannelFactory.
        /// </summary>
        protected IChannelFactory<T> channelFactory;

        /// <summary>
        /// Initializes a new instance of the ServiceAgent class.
        /// </summary>
        /// <param name="channelFactory">The ChannelFactory for the contract.</param>
        protected ServiceAgent(IChannelFactory<T> channelFactory)
        {
            this.channelFactory = channelFactory;
        }

        /// <summary>
        /// Handles connecting and closing to the WCF service. 
        /// This method is used for action that does not return a value.
        /// </summary>
        /// <param name="action">The WCF service action.</param>
        protected void Execute(Action<T> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            // The channel is created outside the try, so a failure in CreateChannel propagates
            // without reaching the finally block and nothing is closed.
            var channel = channelFactory.CreateChannel();
            try
            {
                channel.Open();

                action(channel);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and on failure, so each call uses one channel that is closed or
                // aborted afterwards.
                ForceCloseChannel(channel);
            }
        }

        /// <summary>
        /// Handles connecting and closing to the WCF service.
        /// This method is used for action that does return a value.
        /// </summary>
        /// <typeparam name="TResult">The typeof the value to be returned.</typeparam>
        /// <param name="action">The WCF service action.</param>
        /// <returns>The result produced by the action.</returns>
        protected TResult Execute<TResult>(Func<T, TResult> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            TResult result;
            // Created outside the try so that the finally block always has a non-null channel to
            // close.
            var channel = channelFactory.CreateChannel();
            try
            {
                channel.Open();

                result = action(channel);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                ForceCloseChannel(channel);
            }

            // Returned only after the finally block has closed the channel, so the result is read
            // before the channel goes away.
            return result;
        }

        /// <summary>
        /// Will retry to execute an action until it succeeds,
        /// or until it has reached the maximum retry attempts.
        /// This method will retry for timeout exceptions and communication exceptions.
        /// This overload is used for action that does not return a value.
        /// </summary>
        /// <param name="retries">The number of retry attempts.</param>
        /// <param name="delay">The delay in-between retry attempts, in milliseconds.</param>
        /// <param name="action">The WCF service action.</param>
        protected void Retry(int retries, int delay, Action<T> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            // The loop body always runs at least once, so retries of zero or one both give a
            // single attempt; a retries value of 3 gives up to three attempts.
            var retry = 0;
            var channel = default(T);
            var exception = default(Exception);
            try
            {
                do
                {
                    try
                    {
                        // A channel left over from a failed attempt is reused only while it is
                        // still Opened; any other state is closed first and replaced.
                        if (channel != null)
                        {
                            if (channel.State != CommunicationState.Opened)
                            {
                                ForceCloseChannel(channel);
                                channel = default(T);
                            }
                        }

                        if (channel == null)
                        {
                            channel = channelFactory.CreateChannel();
                            channel.Open();
                        }

                        // Only TimeoutException and CommunicationException lead to another
                        // attempt; any other exception leaves the loop at once, and the finally
                        // block closes the channel.
                        action(channel);
                        ForceCloseChannel(channel);
                        channel = default(T);
                        return;
                    }
                    catch (TimeoutException e)
                    {
                        exception = e;
                    }
                    catch (CommunicationException e)
                    {
                        exception = e;
                    }

                    // The delay also runs after the last failed attempt, before the final
                    // exception is thrown.
                    if (delay > 0) // Wait while before next attempt if there is any delay.
                        Thread.Sleep(delay);

                    retry++;
                } while (retry < retries);
            }
            finally
            {
                // Covers the paths that leave through an exception not caught inside the loop and
                // the path after the last failed attempt.
                if (channel != null)
                    ForceCloseChannel(channel);
            }

            // Throws the exception from the last attempt only; earlier failures are discarded.
            throw exception;
        }

        /// <summary>
        /// Will retry to execute an action until it succeeds,
        /// or until it has reached the maximum retry attempts.
        /// This method will retry for timeout exceptions and communication exceptions.
        /// This overload is used for action that does return a value.
        /// </summary>
        /// <typeparam name="TResult">The type of value that should be returned.</typeparam>
        /// <param name="retries">The number of retry attempts.</param>
        /// <param name="delay">The delay in-between retry attempts, in milliseconds.</param>
        /// <param name="action">The WCF service action.</param>
        /// <returns>The value produced by the action.</returns>
        protected TResult Retry<TResult>(int retries, int delay, Func<T, TResult> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            // Same attempt rules as the overload without a result: at least one attempt, and only
            // timeout and communication failures are retried.
            var retry = 0;
            var channel = default(T);
            var exception = default(Exception);
            try
            {
                do
                {
                    try
                    {
                        if (channel != null)
                        {
                            if (channel.State != CommunicationState.Opened)
                            {
                                ForceCloseChannel(channel);
                                channel = default(T);
                            }
                        }

                        if (channel == null)
                        {
                            channel = channelFactory.CreateChannel();
                            channel.Open();
                        }

                        // The channel is closed before the result is returned, so the action must
                        // not return anything that still needs the open channel.
                        var result = action(channel);
                        ForceCloseChannel(channel);
                        channel = default(T);
                        return result;
                    }
                    catch (TimeoutException e)
                    {
                        exception = e;
                    }
                    catch (CommunicationException e)
                    {
                        exception = e;
                    }

                    if (delay > 0) // Wait while before next attempt if there is any delay.
                        Thread.Sleep(delay);

                    retry++;
                } while (retry < retries);
            }
            finally
            {
                if (channel != null)
                    ForceCloseChannel(channel);
            }

            throw exception;
        }

        /// <summary>
        /// Closes a WCF channel with respect to the channels communication state.
        /// </summary>
        /// <param name="channel">The WCF channel to close.</param>
        private void ForceCloseChannel(T channel)
        {
            if (channel == null)
                throw new ArgumentNullException("channel");

            // A faulted channel cannot be closed cleanly, so it is aborted instead.
            if (channel.State == CommunicationState.Faulted)
                channel.Abort();
            else if (channel.State != CommunicationState.Closed)
            {
                try
                {
                    // Close can fail on a channel that faults or times out during shutdown; the
                    // resulting CommunicationException or TimeoutException is handled by aborting,
                    // so the channel is always released.
                    channel.Close();
                }
                catch (CommunicationException)
                {
                    channel.Abort();
                }
                catch (TimeoutException)
                {
                    channel.Abort();
                }
            }
        }
    }
}
