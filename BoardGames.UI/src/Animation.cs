/*
 * Plays animations strictly one after another. Each animation builds a list of async steps and
 * awaits them in order, then flags itself finished and raises AnimationFinished. The queue starts
 * an animation only when it reaches the head. Its finish handler drops the head, starts the next
 * one, and raises AllTurnsProcessed once the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace BoardGames.UI
{
    public abstract class IAnimation
    {
        /// <summary>
        /// Declared async void, so callers cannot await it; completion shows only through
        /// IsFinished and AnimationFinished.
        /// </summary>
        public async void Start()
        {
            CreateTasks();

            foreach (var task in tasks)
                await task();

            IsFinished = true;
            AnimationFinished?.Invoke(this, null);
        }

        // should add tasks that should be executed sequentially
        public abstract void CreateTasks();

        // should be called from here
        protected void AddTask(Func<Task> task)
        {
            tasks.Add(task);
        }

        private List<Func<Task>> tasks = new List<Func<Task>>();
        public event EventHandler AnimationFinished;
        public bool IsFinished { get; private set; } = false;
    }

    class AnimationQueue
    {
        public bool IsAllTurnsProcessed { get; private set; } = true;
        private List<IAnimation> queue = new List<IAnimation>();

        public event EventHandler AllTurnsProcessed;

        public bool IsEmpty()
        {
            return queue.Count == 0;
        }

        public void Clear()
        {
            queue.Clear();
        }

        public void Add(IAnimation animation)
        {
            IsAllTurnsProcessed = false;

            queue.Add(animation);
            // Subscribes before the start below, because Start can finish synchronously and raise
            // the event before it returns.
            animation.AnimationFinished += Animation_AnimationFinished;

            // if it's a first we need to start it
            if(queue.Count == 1)
                queue.First().Start();
        }

        public void ContinueProcessing()
        {
            // Returns early while the head is still running, so calling this too soon changes
            // nothing.
            if (IsEmpty() || !queue.First().IsFinished)
                return;

            queue.RemoveAt(0);

            if (IsEmpty())
            {
                // Set before the event, so an animation that a handler adds leaves it false.
                IsAllTurnsProcessed = true;
                AllTurnsProcessed?.Invoke(this, null);
            }
            else
                queue.First().Start();
        }

        private void Animation_AnimationFinished(object sender, EventArgs args)
        {
            // Only the head animation is ever running, so every finish event must come from it.
            Trace.Assert(sender == queue.First());
            ContinueProcessing();
        }
    }
}
