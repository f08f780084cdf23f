/*
 * Checks the attach and detach rules of RegisterEventCommand, EventCommandList, EventGate and
 * EventRegistrarGate by counting calls on a fake subscription. Each command keeps its own attached
 * state, so repeated or out-of-order calls are ignored and each count stays at 0 or 1 in most
 * tests. A list either attaches commands as they are added or waits until RegisterEvents is
 * called. A gate flips a command's state for the length of a using block.
 */
using System;
using Xunit;

namespace NationalInstruments.SoftFrontPanel.Controls.Tests
{
    public class EventRegistrationTests
    {
        // A command over a subscription that counts how often it is attached and detached.
        private sealed class Subscription
        {
            public Subscription()
            {
                // The lambdas only increment counters, so every assertion is about how many times
                // the command chose to run them.
                this.Command = new RegisterEventCommand(() => this.Registered++, () => this.Unregistered++);
            }

            public IRegisterEventCommand Command { get; }

            public int Registered { get; private set; }

            public int Unregistered { get; private set; }

            public bool IsAttached
            {
                // This compares totals instead of keeping a flag, which works because the tests
                // expect the two actions to alternate.
                get { return this.Registered > this.Unregistered; }
            }
        }

        [Fact]
        public void RegisterEventCommandRunsEachActionOnceUntilTheOtherRuns()
        {
            var subscription = new Subscription();

            // An unregister before any register is ignored, and so is a second register while the
            // command is attached.
            subscription.Command.UnregisterEvent();
            subscription.Command.RegisterEvent();
            subscription.Command.RegisterEvent();
            Assert.Equal(1, subscription.Registered);
            Assert.Equal(0, subscription.Unregistered);

            subscription.Command.UnregisterEvent();
            subscription.Command.UnregisterEvent();
            Assert.Equal(1, subscription.Unregistered);
        }

        [Fact]
        public void AutoRegisteringListRegistersOnAddAndUnregistersOnRemove()
        {
            var list = new EventCommandList(true);
            var subscription = new Subscription();

            Assert.True(list.EventsAreRegistered);
            list.Add(subscription.Command);
            // Adding the same command twice still registers it only once.
            list.Add(subscription.Command);
            Assert.Equal(1, subscription.Registered);

            list.Remove(subscription.Command);
            Assert.False(subscription.IsAttached);
            // After removal the command is no longer in the list, so registering the list again
            // leaves its count at 1.
            list.RegisterEvents();
            Assert.Equal(1, subscription.Registered);
        }

        [Fact]
        public void ManualListRegistersAndUnregistersOnlyWhenAskedAndEachOnce()
        {
            var list = new EventCommandList(false);
            var subscription = new Subscription();

            list.Add(subscription.Command);
            Assert.Equal(0, subscription.Registered);
            // Unregistering a list whose events were never registered calls nothing.
            list.UnregisterEvents();
            Assert.Equal(0, subscription.Unregistered);

            list.RegisterEvents();
            list.RegisterEvents();
            Assert.Equal(1, subscription.Registered);
            Assert.True(list.EventsAreRegistered);

            list.UnregisterEvents();
            list.UnregisterEvents();
            Assert.Equal(1, subscription.Unregistered);
            Assert.False(list.EventsAreRegistered);
        }

        [Fact]
        public void ListBuiltFromListsHoldsEachCommandOnceAndSkipsNullLists()
        {
            var shared = new Subscription();
            var other = new Subscription();
            var first = new EventCommandList(false);
            first.Add(shared.Command);
            var second = new EventCommandList(false);
            second.Add(new[] { shared.Command, other.Command });

            // Passing true registers the merged commands at once. The null list is skipped, and
            // shared, which sits in both lists, is held and registered only once.
            var merged = new EventCommandList(true, first, null, second);

            Assert.Equal(1, shared.Registered);
            Assert.Equal(1, other.Registered);
            // Removing second's commands also detaches shared, even though first contributed it
            // too, because merged keeps a single entry for it.
            merged.Remove(second);
            Assert.False(shared.IsAttached);
            Assert.False(other.IsAttached);
        }

        [Fact]
        public void ClearUnregistersThenForgetsTheCommands()
        {
            var list = new EventCommandList(true);
            var subscription = new Subscription();
            list.Add(subscription.Command);

            // Clear unregisters before it forgets, so RegisterEvents afterwards has nothing to
            // register.
            list.Clear();
            Assert.False(subscription.IsAttached);
            Assert.False(list.EventsAreRegistered);

            list.RegisterEvents();
            Assert.Equal(1, subscription.Registered);
        }

        [Fact]
        public void EventGateActsOnConstructionAndTheOppositeOnDisposal()
        {
            var subscription = new Subscription();

            using (new EventGate(EventGateType.SubscribeThenUnsubscribe, subscription.Command))
            {
                Assert.True(subscription.IsAttached);
            }

            Assert.False(subscription.IsAttached);

            // The command is attached first so the opposite gate has something to detach.
            subscription.Command.RegisterEvent();
            using (new EventGate(EventGateType.UnsubscribeThenSubscribe, subscription.Command))
            {
                Assert.False(subscription.IsAttached);
            }

            Assert.True(subscription.IsAttached);
        }

        [Fact]
        public void RegistrarGateUnregistersWhileOpen()
        {
            var subscription = new Subscription();
            var registrar = RegisterEventCommand.CreateEventRegistrar(new[] { subscription.Command });
            registrar.RegisterEvents();

            using (new EventRegistrarGate(registrar))
            {
                Assert.False(subscription.IsAttached);
            }

            Assert.True(subscription.IsAttached);
            // The two registrations are one from RegisterEvents and one from disposing the gate.
            Assert.Equal(2, subscription.Registered);
        }
    }
}
