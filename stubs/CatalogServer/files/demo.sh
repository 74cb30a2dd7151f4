#!/bin/sh
# Placeholder program: runs until it is stopped.
echo "demo program running"
while true; do sleep 1; done
